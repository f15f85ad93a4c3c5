/*
 * Looks up the display text for one value of a named data source by joining type, name and value
 * under "Andere.DataSource". For ("Liste", "Land", "DE") the key is
 * "Andere.DataSource.Liste.Land.DE", and each part must be non-empty.
 */
namespace NorbeRio.Locales.Andere
{
    public class DataSource
    {
        public string GetDisplayValue(string dataSourceType, string dataSourceName, string dataSourceValue)
        {
            if (string.IsNullOrEmpty(dataSourceType))
                throw new System.ArgumentNullException(nameof(dataSourceType));

            if (string.IsNullOrEmpty(dataSourceName))
                throw new System.ArgumentNullException(nameof(dataSourceName));

            if (string.IsNullOrEmpty(dataSourceValue))
                throw new System.ArgumentNullException(nameof(dataSourceValue));

            return Strings.Locate($"Andere.DataSource.{dataSourceType}.{dataSourceName}.{dataSourceValue}");
        }
    }
}
