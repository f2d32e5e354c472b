/*
 * Lazily caches the status bitmaps and maps a check's stage and result to one of them for the
 * check list. The same bitmaps are written on demand as PNG files into a temporary folder that
 * belongs to this instance, and their file URIs are returned for the result pages. The folder and
 * the cached bitmaps last until Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Sage.Environment.Verification.ObjectModel;

namespace Sage.Environment.Verification.Internal
{
    /// <summary>
    /// Hands out the status images of Resources, and writes them to a temporary folder as the
    /// image files that the result pages point at; Dispose deletes that folder.
    /// </summary>
    internal sealed class ImageManager : IDisposable
    {
        public ImageManager()
        {
            // A fresh GUID in "N" form (32 hex digits, no dashes) gives each instance its own
            // folder, so two managers do not share files.
            _folder = Path.Combine(Path.GetTempPath(), "SSV-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        /// <summary>
        /// Each getter fills its field from Resources on first use and returns that same object
        /// afterwards.
        /// </summary>
        public Bitmap Blank { get { return Image(ref _blank, Resources.Blank); } }
        public Bitmap Running { get { return Image(ref _running, Resources.Running); } }
        public Bitmap Repeat { get { return Image(ref _repeat, Resources.Repeat); } }
        public Bitmap Fixing { get { return Image(ref _fixing, Resources.Fixing); } }
        public Bitmap OK { get { return Image(ref _ok, Resources.OK); } }
        public Bitmap OKWithFixes { get { return Image(ref _okWithFixes, Resources.OKWithFixes); } }
        public Bitmap Serious { get { return Image(ref _serious, Resources.Serious); } }
        public Bitmap Critical { get { return Image(ref _critical, Resources.Critical); } }
        public Bitmap Alert { get { return Image(ref _alert, Resources.Alert); } }

        public string RunningBitmapFileName { get { return FileName("Running.png", Running); } }
        public string FixingBitmapFileName { get { return FileName("Fixing.png", Fixing); } }
        public string OKBitmapFileName { get { return FileName("OK.png", OK); } }
        public string OKWithFixesBitmapFileName { get { return FileName("OKWithFixes.png", OKWithFixes); } }
        public string SeriousBitmapFileName { get { return FileName("Serious.png", Serious); } }
        public string CriticalBitmapFileName { get { return FileName("Critical.png", Critical); } }

        /// <summary>
        /// The system's shield icon, shown beside a fix that needs elevation.
        /// </summary>
        public string UACShieldFileName
        {
            get
            {
                // A new bitmap is made and disposed on each read, but FileName writes Shield.png
                // only on the first read.
                using (Bitmap shield = SystemIcons.Shield.ToBitmap())
                {
                    return FileName("Shield.png", shield);
                }
            }
        }

        /// <summary>
        /// The image of a check's state and result in the list of checks.
        /// </summary>
        public Bitmap ImageForSystemCheckInfo(SystemCheckInfo systemCheckInfo)
        {
            switch (systemCheckInfo.State)
            {
                case SystemCheckState.CheckStarted:
                    return Running;
                case SystemCheckState.FixStarted:
                case SystemCheckState.FixFinished:
                    return Fixing;
                case SystemCheckState.ReCheckStarted:
                case SystemCheckState.ReCheckFinished:
                    return Repeat;
                case SystemCheckState.CheckFinished:
                    // A finished check is judged by its result. A pass with fixes attempted shows
                    // OKWithFixes, and a soft error shows Serious. Any other code shows Alert only
                    // when fixes were attempted and a restart is required; otherwise it shows
                    // Critical.
                    switch (systemCheckInfo.SystemCheckResult.ResultCode)
                    {
                        case SystemCheckResultCode.PassedCheck:
                            return systemCheckInfo.FixesAttempted ? OKWithFixes : OK;
                        case SystemCheckResultCode.SoftErrorEncountered:
                            return Serious;
                        default:
                            return (systemCheckInfo.FixesAttempted && systemCheckInfo.RestartRequired) ? Alert : Critical;
                    }
                // None, and any other stage not listed above, shows Blank.
                default:
                    return Blank;
            }
        }

        public void Dispose()
        {
            // Only the bitmaps that were actually requested are non-null, so the unused ones are
            // skipped.
            foreach (Bitmap bitmap in new Bitmap[] { _blank, _running, _repeat, _fixing, _ok, _okWithFixes, _serious, _critical, _alert })
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
            }
            try
            {
                // Deletes the folder and every PNG written into it. An IOException is swallowed,
                // while other exceptions thrown by Delete reach the caller.
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
                // A page may still show a file; the temporary folder is left.
            }
        }

        private static Bitmap Image(ref Bitmap field, Bitmap resource)
        {
            if (field == null)
            {
                field = resource;
            }
            return field;
        }

        /// <summary>
        /// Writes the image once and returns its file URI.
        /// </summary>
        private string FileName(string name, Image image)
        {
            string path = Path.Combine(_folder, name);
            // Files are keyed by name only: once OK.png exists, later calls do not write it again.
            // The path comes back as an absolute file URI with forward slashes.
            if (!File.Exists(path))
            {
                image.Save(path, ImageFormat.Png);
            }
            return new Uri(path).AbsoluteUri;
        }

        private readonly string _folder;
        private Bitmap _blank, _running, _repeat, _fixing, _ok, _okWithFixes, _serious, _critical, _alert;
    }
}
