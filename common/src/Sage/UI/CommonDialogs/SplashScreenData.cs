using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Sage.UI.CommonDialogs
{
    public enum SplashImageEnum
    {
        CommonDesktop
    }

    /// <summary>
    /// What a splash screen shows, as it reads it.
    /// </summary>
    [ComVisible(true)]
    public interface IGetSplashScreenData
    {
        SplashImageEnum SplashImage { get; }
        string SplashImagePath { get; }
        string[] VersionTextLines { get; }
        string[] CopyrightTextLines { get; }
        string[] ContactTextLines { get; }
    }

    /// <summary>
    /// What a splash screen shows, as its caller fills it.
    /// </summary>
    [ComVisible(true)]
    public interface ISetSplashScreenData
    {
        SplashImageEnum SplashImage { set; }
        string SplashImagePath { set; }
        void AddVersionTextLine(string line);
        void AddCopyrightTextLine(string line);
        void AddContactTextLine(string line);
    }

    /// <summary>
    /// The COM splash screen component's interface; the component itself is not part of this
    /// program, and its activation fails where it is not registered.
    /// </summary>
    [ComVisible(true)]
    public interface ITSSplashScreen3
    {
        void Show(IntPtr parentWindow, IGetSplashScreenData data, short style);
    }

    [ComVisible(true)]
    public class SplashScreenData : IGetSplashScreenData, ISetSplashScreenData
    {
        private SplashImageEnum _splashImage;
        private string _splashImagePath;
        private readonly ArrayList _versionLines = new ArrayList();
        private readonly ArrayList _copyrightLines = new ArrayList();
        private readonly ArrayList _contactLines = new ArrayList();

        public SplashImageEnum SplashImage
        {
            get { return _splashImage; }
            set { _splashImage = value; }
        }

        public string SplashImagePath
        {
            get { return _splashImagePath; }
            set { _splashImagePath = value; }
        }

        public string[] VersionTextLines { get { return (string[])_versionLines.ToArray(typeof(string)); } }
        public string[] CopyrightTextLines { get { return (string[])_copyrightLines.ToArray(typeof(string)); } }
        public string[] ContactTextLines { get { return (string[])_contactLines.ToArray(typeof(string)); } }

        public void AddVersionTextLine(string line) { _versionLines.Add(line); }
        public void AddCopyrightTextLine(string line) { _copyrightLines.Add(line); }
        public void AddContactTextLine(string line) { _contactLines.Add(line); }
    }
}
