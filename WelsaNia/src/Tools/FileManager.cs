/*
 * Moves files between the device and the app: picking documents, picking or taking photos, opening
 * content and turning images into PDFs. Opening sends PDFs to an in-app viewer, and sends
 * everything else, or any file when the launcher is forced, to the platform launcher after writing
 * the bytes to app storage. Picked images come back as a name and content pair, by default
 * converted into a single-page A4 PDF, and picker failures are logged to crash reporting and yield
 * null. CropImage runs an edge-detection pipeline to straighten a photographed document and
 * returns its input if anything throws.
 */
namespace WelsaNia.Tools
{
    using Microsoft.AppCenter.Crashes;
    using Plugin.Media.Abstractions;
    using WelsaNia.Extensions;
    using WelsaNia.Resources;
    using WelsaNia.Services;
    using WelsaNia.Tools.ImagingLibrary;
    using WelsaNia.Tools.ImagingLibrary.Entities;
    using WelsaNia.Tools.ImagingLibrary.Enums;
    using WelsaNia.Tools.ImagingLibrary.Filters.BasicFilters;
    using WelsaNia.Tools.ImagingLibrary.Filters.ComplexFilters;
    using WelsaNia.Tools.ImagingLibrary.Maths;
    using Syncfusion.Pdf;
    using Syncfusion.Pdf.Graphics;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Point = WelsaNia.Tools.ImagingLibrary.Entities.Point;

    public static class FileManager
    {
        /// <summary>
        /// Pipe-separated MIME types for PDF, Word and Excel documents, split into the Android
        /// picker filter.
        /// </summary>
        private static readonly string allowedFileTypesAndroid = "application/pdf|application/vnd.openxmlformats-officedocument.wordprocessingml.document|application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        /// <summary>
        /// iOS type identifiers, used the same way for the iOS picker.
        /// </summary>
        private static readonly string allowedFileTypesiOS = "com.adobe.pdf|com.microsoft.word.doc|com.microsoft.excel.xls";

        /// <summary>
        /// PDFs are shown straight from memory; other content is written to disk first because the
        /// launcher is given a file path.
        /// </summary>
        public static async Task OpenFile(byte[] contents, string fileName, bool startLauncherAlways = false)
        {
            if (!startLauncherAlways && Path.GetExtension(fileName).ToLower() == ".pdf")
            {
                Popup.ShowPDF(contents, fileName);
            }
            else
            {
                // Each invalid character becomes "_", e.g. "a/b.docx" becomes "a_b.docx"; two
                // invalid characters in a row leave two underscores.
                fileName = string.Join("_", fileName.Split(Path.GetInvalidFileNameChars()));
                var filePath = Path.Combine(FileSystem.AppDataDirectory, fileName);
                // An existing file with the same name is overwritten.
                File.WriteAllBytes(filePath, contents);

                // At this point the file is either not a PDF or the launcher is forced, so the
                // path overload goes to the launcher.
                await OpenFile(filePath, startLauncherAlways);
            }
        }

        public static async Task OpenFile(string filePath, bool startLauncherAlways = false)
        {
            if (!startLauncherAlways && Path.GetExtension(filePath).ToLower() == ".pdf")
            {
                try
                {
                    // If reading or showing the file fails, the error is logged and the file is
                    // handed to the launcher with the flag set, so the call does not come back
                    // here.
                    Popup.ShowPDF(File.ReadAllBytes(filePath), Path.GetFileName(filePath));
                }
                catch(Exception e)
                {
                    Crashes.TrackError(e);
                    await OpenFile(filePath, true);
                }
            }
            else
            {
                await Launcher.OpenAsync(new OpenFileRequest(Path.GetFileName(filePath), new ReadOnlyFile(filePath)));
            }
        }

        /// <summary>
        /// Returns null when the user cancels the picker.
        /// </summary>
        public static async Task<Tuple<string, byte[]>> PickFile()
        {

            var fileTypes = new Dictionary<DevicePlatform, IEnumerable<string>>();
            fileTypes.Add(DevicePlatform.Android, allowedFileTypesAndroid.Split('|'));
            fileTypes.Add(DevicePlatform.iOS, allowedFileTypesiOS.Split('|'));

            var customFileType =
                new FilePickerFileType(fileTypes);

            var result = await FilePicker.PickAsync(new PickOptions
            {
                FileTypes = customFileType
            });

            if (result != null)
            {
                var nameOnly = Path.GetFileNameWithoutExtension(result.FileName);
                var extension = Path.GetExtension(result.FileName);
                // Recombining name and extension leaves the bare file name, without any directory
                // part.
                var fileName = nameOnly + extension;
                // Loads the whole file into memory.
                var contents = (await result.OpenReadAsync()).ToArray();

                return new Tuple<string, byte[]>(fileName, contents);
            }

            return null;
        }

        public static async Task<Tuple<string, byte[]>> PickImage(bool cropImage = true, bool convertToPDF = true)
        {
            try
            {
                // Metadata is not saved, and the plugin rotates the photo upright before its
                // stream is read.
                var result = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    SaveMetaData = false,
                    RotateImage = true
                });

                if (result != null)
                {
                    byte[] contents = result.GetStreamWithImageRotatedForExternalStorage().ToArray();
                    string extension = System.IO.Path.GetExtension(result.Path);
                    // With conversion, the extension becomes .pdf; otherwise the picked file's own
                    // extension is kept.
                    if (convertToPDF)
                    {
                        contents = ImageToPDF(contents);
                        extension = ".pdf";
                    }
                    
                    // The name is the current local time as day, month, year, underscore, hours,
                    // minutes, seconds, so two picks within the same second get the same name.
                    return new Tuple<string, byte[]>(DateTime.Now.ToString("ddMMyyyy_HHmmss") + extension, contents);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs after success, cancel or error alike, restoring the light status bar text
                // on iOS after the system picker.
                if (Device.RuntimePlatform == "iOS")
                {
                    DependencyService.Get<IStatusBarService>()?.SetStatusBarTextStyle(Constants.Current.StatusBarLightText);
                }
            }

            return null;
        }

        public static async Task<Tuple<string, byte[]>> TakePhoto(bool cropImage = true, bool convertToPDF = true)
        {
            try
            {
                // Uses the rear camera, adds no album copy and does no plugin cropping; the photo
                // is only returned, not stored in the gallery.
                var result = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    DefaultCamera = CameraDevice.Rear,
                    SaveMetaData = false,
                    SaveToAlbum = false,
                    AllowCropping = false,
                    RotateImage = true
                });

                if (result != null)
                {
                    byte[] contents = result.GetStreamWithImageRotatedForExternalStorage().ToArray();
                    string extension = System.IO.Path.GetExtension(result.Path);
                    if (convertToPDF)
                    {
                        contents = ImageToPDF(contents);
                    }

                    return new Tuple<string, byte[]>(DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".pdf", contents);
                }
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    DependencyService.Get<IStatusBarService>()?.SetStatusBarTextStyle(Constants.Current.StatusBarLightText);
                }
            }

            return null;
        }

        /// <summary>
        /// Draws the image on one A4 page with zero margins and returns the saved PDF bytes.
        /// </summary>
        public static byte[] ImageToPDF(byte[] imageStream)
        {
            PdfBitmap pdfImage = new PdfBitmap(new MemoryStream(imageStream));
            PdfDocument document = new PdfDocument();
            document.PageSettings.SetMargins(0);
            document.PageSettings.Size = PdfPageSize.A4;

            // An image wider than it is tall gets a landscape page; a square image stays portrait.
            if (pdfImage.Width > pdfImage.Height)
            {
                document.PageSettings.Orientation = PdfPageOrientation.Landscape;
            }
            PdfPage page = document.Pages.Add();
            PdfGraphics graphics = page.Graphics;

            // With zero margins, the client area is the whole page.
            float height = page.GetClientSize().Height;
            float width = page.GetClientSize().Width;
            float imgheight = pdfImage.Height;
            float imgwidth = pdfImage.Width;

            float left = 0;
            float top = 0;
            // An image that fits on the page is centered at its natural size.
            if (imgwidth <= width && imgheight <= height)
            {
                top = (height - imgheight) / 2;
                left = (width - imgwidth) / 2;
            }
            else
            {
                // Scales the image to fit within the page, e.g. 1000x2000 on a page about
                // 595x842 gives roughly 421x842, centered on the page.
                float scale = Math.Min(height / imgheight, width / imgwidth);
                imgwidth = imgwidth * scale;
                imgheight = imgheight * scale;
                left += (width - imgwidth) / 2;
                top += (height - imgheight) / 2;
            }
            graphics.DrawImage(pdfImage, left, top, imgwidth, imgheight);

            MemoryStream stream = new MemoryStream();
            document.Save(stream);
            // Closing with true releases the document; the saved bytes remain in the stream.
            document.Close(true);
            stream.Position = 0;

            return stream.ToArray();
        }

        /// <summary>
        /// Straightens a photographed document; any exception in the pipeline returns the input
        /// bytes unchanged.
        /// </summary>
        public static byte[] CropImage(byte[] imageStream)
        {
            try
            {
                var manager = new ImagingManager(imageStream);

                // Edge detection runs on a copy scaled by this factor, and the same factor is
                // later applied to the found corners.
                double scaleFactor = 0.4;
                //filters plugs
                manager.AddFilter(new BicubicFilter(scaleFactor));
                manager.Render();
                // Each filter takes effect at the Render after it, so the edge detector works on
                // the downscaled image and the blob counter works on the detected edges.
                manager.AddFilter(new CannyEdgeDetector());
                manager.Render();
                var blobCounter = new BlobCounter();
                // Blobs are listed by size, so when several outlines are quadrilaterals, the first
                // one in that order is used.
                blobCounter.ObjectsOrder = ObjectsOrder.Size;
                manager.AddFilter(blobCounter);
                manager.Render();


                List<Point> edgesPoints = null;
                // The first blob whose edge points pass the four-corner check ends the search.
                foreach (var blob in blobCounter.GetObjectsInformation())
                {
                    var points = blobCounter.GetBlobsEdgePoints(blob);

                    var polygonChecker = new SimpleShapeChecker();
                    if (polygonChecker.IsQuadrilateral(points, out edgesPoints))
                    {
                        break;
                    }
                }

                var edgePoints = new EdgePoints();
                edgePoints.SetPoints(edgesPoints.ToArray());

                manager.Render();
                // Returns to the unscaled input before the perspective transform, which is why the
                // corners are rescaled with the same factor next.
                manager.UndoAll();
                edgePoints = edgePoints.ZoomIn(scaleFactor);
                manager.AddFilter(new QuadrilateralTransformation(edgePoints, true));
                manager.Render();

                // Converts the final pixel map to bytes through the platform helper.
                return DependencyService.Get<IPixelMapHelper>().GetBytes(manager.Output);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return imageStream;
        }
    }
}
