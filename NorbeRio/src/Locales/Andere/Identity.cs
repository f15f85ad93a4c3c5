/*
 * Resolves texts for the identity wizards (registration and recovery) under "Andere.Identität". A
 * fixed map turns each wizard type into the key segment that is placed in the middle of every key,
 * followed by optional step, variant and error parts. Every text method rejects NoAction first,
 * then asks GetInternalName for the segment and resolves the finished key through Strings.Locate.
 */
using NorbeRio.Identity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace NorbeRio.Locales.Andere
{
    public class Identity
    {
        /// <summary>
        /// Holds exactly four entries; any other wizard type, NoAction among them, has no segment.
        /// The map is only read after it is built, and it is shared by all instances.
        /// </summary>
        private static readonly ConcurrentDictionary<IdentityWizardType, string> _identityWizardTypeNameMap
            = new ConcurrentDictionary<IdentityWizardType, string>(new Dictionary<IdentityWizardType, string>()
            {
                { IdentityWizardType.RegisterPersonen, "Registrierung.Person" },
                { IdentityWizardType.RegisterArbeitgeber, "Registrierung.Arbeitgeber" },
                { IdentityWizardType.RecoverPassword, "Zurücksetzung.Kennwort" },
                { IdentityWizardType.RecoverTwoFactor, "Zurücksetzung.ZweiFaktor" }
            });

        public string GetInternalName(IdentityWizardType type)
        {
            // The indexer throws KeyNotFoundException for a type without an entry, which is why
            // the text methods reject NoAction before they get here.
            return _identityWizardTypeNameMap[type];
        }

        public string GetTitle(IdentityWizardType type)
        {
            if (type == IdentityWizardType.NoAction)
                throw new ArgumentNullException(nameof(type));

            return Strings.Locate($"Andere.Identität.{GetInternalName(type)}.Titel");
        }

        public string GetDescription(IdentityWizardType type)
        {
            if (type == IdentityWizardType.NoAction)
                throw new ArgumentNullException(nameof(type));

            return Strings.Locate($"Andere.Identität.{GetInternalName(type)}.Beschreibung");
        }

        public string GetStepTitle(IdentityWizardType type, int stepNumber)
        {
            if (type == IdentityWizardType.NoAction)
                throw new ArgumentNullException(nameof(type));

            if (stepNumber <= 0)
                throw new ArgumentNullException(nameof(stepNumber));

            // For (RecoverPassword, 2) the key is
            // "Andere.Identität.Zurücksetzung.Kennwort.Schritt_2.Titel".
            return Strings.Locate($"Andere.Identität.{GetInternalName(type)}.Schritt_{stepNumber}.Titel");
        }

        public string GetStepDescription(IdentityWizardType type, int stepNumber)
        {
            if (type == IdentityWizardType.NoAction)
                throw new ArgumentNullException(nameof(type));

            if (stepNumber <= 0)
                throw new ArgumentNullException(nameof(stepNumber));

            return Strings.Locate($"Andere.Identität.{GetInternalName(type)}.Schritt_{stepNumber}.Beschreibung");
        }

        public string GetStepDescription(IdentityWizardType type, int stepNumber, string stepVariant)
        {
            if (type == IdentityWizardType.NoAction)
                throw new ArgumentNullException(nameof(type));

            if (stepNumber <= 0)
                throw new ArgumentNullException(nameof(stepNumber));

            // A whitespace-only variant is rejected as well, not just an empty one. The variant is
            // joined to the step number with "_", so for step 1 and variant "Mail" the segment is
            // "Schritt_1_Mail".
            if (string.IsNullOrWhiteSpace(stepVariant))
                throw new ArgumentNullException(nameof(stepVariant));

            return Strings.Locate($"Andere.Identität.{GetInternalName(type)}.Schritt_{stepNumber}_{stepVariant}.Beschreibung");
        }

        public string GetStepError(IdentityWizardType type, int stepNumber, string errorName)
        {

            if (type == IdentityWizardType.NoAction)
                throw new ArgumentNullException(nameof(type));

            if (stepNumber <= 0)
                throw new ArgumentNullException(nameof(stepNumber));

            if (string.IsNullOrWhiteSpace(errorName))
                throw new ArgumentNullException(nameof(errorName));

            // The error name follows "Fehler_"; for (RegisterPersonen, 3, "Code") the key ends in
            // "Person.Schritt_3.Fehler_Code".
            return Strings.Locate($"Andere.Identität.{GetInternalName(type)}.Schritt_{stepNumber}.Fehler_{errorName}");
        }
    }
}
