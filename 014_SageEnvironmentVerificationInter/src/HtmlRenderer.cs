/*
 * Builds the HTML shown in the verification window and the HTML results file by string
 * substitution. Each page starts from a template in Constants, and "{Name}" placeholders are
 * swapped for localized strings, check data, image file names, font settings and system colours.
 * The constructor reads the font and measures the detail captions once, so every later page uses
 * the same first-column size. SystemCheckResultPage picks fragments by check state and result
 * code, and AdditionalInformationPage turns a result's detail items into XML and runs an embedded
 * XSLT over it. SaveResultsToFile reuses that page for each check while assembling one report
 * file, and because string.Replace swaps every occurrence, the order of replacements decides where
 * each value lands.
 */
namespace Sage.Environment.Verification.Internal
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using Sage.Environment.Verification.ObjectModel;

    /// <summary>
    /// Renders the information to HTML.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Hard to avoid since this class is coupled to a number of XML-related classes.")]
    internal sealed class HtmlRenderer
    {
        private readonly ImageManager _imageManager;
        private readonly string _fontSizeInPoints;
        private readonly string _fontFamilyName;
        /// <summary>
        /// Width and height of the caption column in the result page, in pixels as measured by the
        /// control's Graphics, already padded by 20%; both stay zero when the Font-only constructor
        /// is used.
        /// </summary>
        private readonly uint _maxColumn1Width;
        private readonly uint _maxColumn1Height;

        public HtmlRenderer(ImageManager imageManager, Control control)
        {
            _imageManager = imageManager;
            // Invariant culture keeps the decimal point as "." so the value is usable in markup on
            // any locale, e.g. 8.25 points becomes "8.25" rather than "8,25".
            _fontSizeInPoints = control.Font.SizeInPoints.ToString(CultureInfo.InvariantCulture);
            _fontFamilyName = control.Font.FontFamily.Name;
            // The Graphics object is only needed for text measurement here and is disposed as soon
            // as the captions are measured.
            using (Graphics graphics = control.CreateGraphics())
            {
                // The width starts at the field's default of zero and becomes the widest of the
                // four captions times 1.2. For example, captions measuring 40, 52, 61 and 70
                // pixels give 84. Convert.ToUInt32 rounds the double to the nearest integer.
                _maxColumn1Width = Convert.ToUInt32(Math.Max(graphics.MeasureString(Strings.DetailsAreaCaption_Check, control.Font).Width * 1.2, _maxColumn1Width));
                _maxColumn1Width = Convert.ToUInt32(Math.Max(graphics.MeasureString(Strings.DetailsAreaCaption_Status, control.Font).Width * 1.2, _maxColumn1Width));
                _maxColumn1Width = Convert.ToUInt32(Math.Max(graphics.MeasureString(Strings.DetailsAreaCaption_Message, control.Font).Width * 1.2, _maxColumn1Width));
                _maxColumn1Width = Convert.ToUInt32(Math.Max(graphics.MeasureString(Strings.DetailsAreaCaption_Resolution, control.Font).Width * 1.2, _maxColumn1Width));

                // Height starts from the blank image's height so the column is never shorter than
                // a status image, then grows to the tallest caption times 1.2. For example, a
                // 16-pixel image and a 13.5-pixel caption give max(16, 16.2), which rounds to 16.
                _maxColumn1Height = Convert.ToUInt32(imageManager.Blank.Height);
                _maxColumn1Height = Convert.ToUInt32(Math.Max(graphics.MeasureString(Strings.DetailsAreaCaption_Check, control.Font).Height * 1.2, _maxColumn1Height));
                _maxColumn1Height = Convert.ToUInt32(Math.Max(graphics.MeasureString(Strings.DetailsAreaCaption_Status, control.Font).Height * 1.2, _maxColumn1Height));
                _maxColumn1Height = Convert.ToUInt32(Math.Max(graphics.MeasureString(Strings.DetailsAreaCaption_Message, control.Font).Height * 1.2, _maxColumn1Height));
                _maxColumn1Height = Convert.ToUInt32(Math.Max(graphics.MeasureString(Strings.DetailsAreaCaption_Resolution, control.Font).Height * 1.2, _maxColumn1Height));
            }
       }

        /// <summary>
        /// Sets only the font fields: the image manager stays null and both column sizes stay zero.
        /// That suits StartPage, InstructionPage and AdditionalInformationPage, which read only
        /// font and colour values.
        /// </summary>
        public HtmlRenderer(Font font)
        {
            _fontSizeInPoints = font.SizeInPoints.ToString(CultureInfo.InvariantCulture);
            _fontFamilyName = font.FontFamily.Name;
        }

        /// <summary>
        /// Each read builds a new string from the template, so changes to system colours are picked
        /// up the next time the page is requested.
        /// </summary>
        public string StartPage
        {
            get
            {
                string result = Constants.StartScanHtmlDocument;
                result = result.Replace("{Message}", Strings.Details_HtmlFormattedStartPageMessage);
                result = ReplaceFontSizeAndFamily(result);
                result = ReplaceWindowBackgroundColor(result);
                result = ReplaceControlBackgroundColor(result);
                return result;
            }
        }

        public string InstructionPage
        {
            get
            {
                string result = Constants.InstructionHtmlDocument;
                result = result.Replace("{Message}", Strings.SummaryLine_HtmlFormattedInstructionMessage);
                result = ReplaceFontSizeAndFamily(result);
                result = ReplaceWindowBackgroundColor(result);
                result = ReplaceControlBackgroundColor(result);
                return result;
            }
        }

        /// <summary>
        /// Fills the result template for one check according to its state. The switch inserts
        /// state-specific fragments first, and the shared placeholders are filled after it, so
        /// those fragments may themselves contain {Column1Width}, {Area}, {EmptyRow} and similar
        /// tags.
        /// </summary>
        public string SystemCheckResultPage(SystemCheckInfo systemCheckInfo)
        {
            string result = Constants.ResultHtmlDocument;

            switch (systemCheckInfo.State)
            {
                case SystemCheckState.None:
                    result = result.Replace("{AdditionalHtml}", string.Empty);
                    result = result.Replace("{ResultImageHtmlFragment}", string.Empty);
                    result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_NotRun /*Do not localize*/);
                    break;
                case SystemCheckState.CheckStarted:
                    result = result.Replace("{AdditionalHtml}", string.Empty);
                    // The image fragment is inserted before {BitmapSource} is replaced, so the
                    // image source placeholder it carries is the one filled on the next line.
                    result = result.Replace("{ResultImageHtmlFragment}", Constants.ImageHtmlFragment);
                    result = result.Replace("{BitmapSource}", _imageManager.RunningBitmapFileName);
                    result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_Running /*Do not localize*/);
                    break;
                case SystemCheckState.FixStarted:
                // Both the started and finished fix states show the fixing image and status text;
                // the page only moves on once the state becomes CheckFinished again.
                case SystemCheckState.FixFinished:
                    result = result.Replace("{AdditionalHtml}", string.Empty);
                    result = result.Replace("{ResultImageHtmlFragment}", Constants.ImageHtmlFragment);
                    result = result.Replace("{BitmapSource}", _imageManager.FixingBitmapFileName);
                    result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_Fixing /*Do not localize*/);
                    break;
                case SystemCheckState.ReCheckStarted:
                case SystemCheckState.ReCheckFinished:
                    result = result.Replace("{AdditionalHtml}", string.Empty);
                    result = result.Replace("{ResultImageHtmlFragment}", Constants.ImageHtmlFragment);
                    result = result.Replace("{BitmapSource}", _imageManager.RunningBitmapFileName);
                    result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_ReRunning /*Do not localize*/);
                    break;
                case SystemCheckState.CheckFinished:
                    // In this state the result is read without a null check, so callers must
                    // provide a SystemCheckResult once a check has finished.
                    ISystemCheckResult systemCheckResult = systemCheckInfo.SystemCheckResult;
                    result = result.Replace("{AdditionalHtml}", Constants.MessageHtmlFragment);
                    switch (systemCheckResult.ResultCode)
                    {
                        case SystemCheckResultCode.PassedCheck:
                            result = result.Replace("{AdditionalHtml}", string.Empty);
                            result = result.Replace("{ResultImageHtmlFragment}", Constants.ImageHtmlFragment);
                            // A pass after fixes were attempted gets its own image and status
                            // text, so the user can tell a clean pass from one that needed
                            // repairs.
                            if (!systemCheckInfo.FixesAttempted)
                            {
                                result = result.Replace("{BitmapSource}", _imageManager.OKBitmapFileName);
                                result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_Succeeded /*Do not localize*/);
                            }
                            else
                            {
                                result = result.Replace("{BitmapSource}", _imageManager.OKWithFixesBitmapFileName);
                                result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_SucceededWithFixes /*Do not localize*/);
                            }
                            break;
                        case SystemCheckResultCode.SoftErrorEncountered:
                            result = result.Replace("{AdditionalHtml}", string.Empty);
                            result = result.Replace("{ResultImageHtmlFragment}", Constants.ImageHtmlFragment);
                            result = result.Replace("{BitmapSource}", _imageManager.SeriousBitmapFileName);
                            result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_SoftError);
                            break;
                        case SystemCheckResultCode.FailedCheck:
                            // A failure counts as fixable only when both the failure info and its
                            // fixer info are present; otherwise the non-fixable fragment is used
                            // and no fix caption is set.
                            if (systemCheckResult.FailureInfo != null && systemCheckResult.FailureInfo.ProblemFixerInfo != null)
                            {
                                result = result.Replace("{AdditionalHtml}", Constants.CheckFailedFixableAdditionalHtmlFragment);
                                result = result.Replace("{ResultImageHtmlFragment}", Constants.ImageHtmlFragment);
                                // The result image's {BitmapSource} must be filled here, before
                                // the fix fragment is inserted below. If it were not, the later
                                // Replace would also give the result image the shield file name,
                                // because Replace changes every occurrence.
                                result = result.Replace("{BitmapSource}", _imageManager.CriticalBitmapFileName);

                                // With no shield image available, the fix caption tells the user
                                // that administrator rights are needed instead of showing an icon.
                                if (!string.IsNullOrEmpty(_imageManager.UACShieldFileName))
                                {
                                    // The shield icon is shown only when the fixer needs elevation
                                    // and the process is not already running as administrator; an
                                    // elevated process gets the plain caption with no icon.
                                    if (systemCheckResult.FailureInfo.ProblemFixerInfo.ElevationRequirement == ElevationRequirement.RequiresElevation
                                        && !Program.IsAdmin)
                                {
                                        result = result.Replace("{FixProblemCaption}", Strings.Details_FixProblem);
                                        result = result.Replace("{FixImageHtmlFragment}", Constants.ImageHtmlFragment);
                                        result = result.Replace("{BitmapSource}", _imageManager.UACShieldFileName);
                                    }
                                    else
                                    {
                                        result = result.Replace("{FixProblemCaption}", Strings.Details_FixProblem);
                                        result = result.Replace("{FixImageHtmlFragment}", string.Empty);
                                    }
                                }
                                else
                                {
                                    result = result.Replace("{FixProblemCaption}", Strings.Details_FixProblemRequiresAdministrator);
                                    result = result.Replace("{FixImageHtmlFragment}", string.Empty);
                                }
                            }
                            else
                            {
                                result = result.Replace("{AdditionalHtml}", Constants.CheckFailedAdditionalHtmlFragment);
                                result = result.Replace("{ResultImageHtmlFragment}", Constants.ImageHtmlFragment);
                                result = result.Replace("{BitmapSource}", _imageManager.CriticalBitmapFileName);
                            }

                            // The restart message is used only when fixes were attempted and a
                            // restart is still required; any other failure shows the plain failed
                            // status.
                            if (systemCheckInfo.FixesAttempted && systemCheckInfo.RestartRequired)
                            {
                                result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_FailedButRestartRequiredFixesApplied /*Do not localize*/);
                            }
                            else
                            {
                                result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_Failed /*Do not localize*/);
                            }

                            result = result.Replace("{ResolutionCaption}", Strings.DetailsAreaCaption_Resolution /*Do not localize*/);
                            // Without failure info, the resolution falls back to a fixed "no
                            // predetermined resolution" string. The results file uses a different
                            // fallback string for the same case.
                            if (systemCheckResult.FailureInfo != null)
                            {
                                result = result.Replace("{Resolution}", systemCheckResult.FailureInfo.HowToFixProblem);
                            }
                            else
                            {
                                result = result.Replace("{Resolution}", Strings.Details_NoPredeterminedResolution);
                            }

                            break;
                        default:
                            result = result.Replace("{ResultImageHtmlFragment}", Constants.ImageHtmlFragment);
                            result = result.Replace("{BitmapSource}", _imageManager.SeriousBitmapFileName);
                            break;
                    }

                    result = result.Replace("{MessageCaption}", Strings.DetailsAreaCaption_Message);
                    result = result.Replace("{Message}", systemCheckResult.ResultSummaryDescription);
                    // The link to further details is inserted only when the result has at least
                    // one detail item; its caption is filled either way, which has no effect when
                    // the fragment was left out.
                    if (systemCheckInfo.SystemCheckResult.DetailItems.Count == 0)
                    {
                        result = result.Replace("{AdditionalDetails}", string.Empty);
                    }
                    else
                    {
                        result = result.Replace("{AdditionalDetails}", Constants.AdditionalDetailsHtmlFragment);
                    }

                    result = result.Replace("{AdditionalDetailsCaption}", Strings.Details_ViewAdditionalInformation);

                    break;

                // Any other state leaves the state-specific placeholders untouched and only
                // receives the shared replacements below.
                default:
                    break;
            }

            result = result.Replace("{AreaCaption}", Strings.DetailsAreaCaption_Check);
            result = result.Replace("{Area}", systemCheckInfo.SystemCheck.Title);
            result = result.Replace("{StatusCaption}", Strings.DetailsAreaCaption_Status);

            result = result.Replace("{Column1Width}", _maxColumn1Width.ToString(CultureInfo.InvariantCulture));
            result = result.Replace("{Column1Height}", _maxColumn1Height.ToString(CultureInfo.InvariantCulture));

            // {Item} receives the check's order index, written in invariant culture so the digits
            // are plain ASCII.
            result = result.Replace("{Item}", systemCheckInfo.OrderIndex.ToString(CultureInfo.InvariantCulture));
            result = result.Replace("{EmptyRow}", Constants.EmptyRowHtmlFragment);

            // Font and colour values are applied last so that they also reach every fragment
            // inserted above.
            result = ReplaceFontSizeAndFamily(result);
            result = ReplaceWindowBackgroundColor(result);
            result = ReplaceControlBackgroundColor(result);

            return result;
        }

        public string AdditionalInformationPage(ISystemCheckResult systemCheckResult, bool includeTitle)
        {
            // The stylesheet is loaded from the assembly's embedded resource on every call, with
            // null passed for the settings and resolver arguments.
            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(new XmlTextReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Sage.Environment.Verification.Internal.AdditionalInformation.xslt")), null, null);
            // The XML input comes from RenderDetailsAsXmlFragment, so the stylesheet sees a
            // SystemCheck element with Id and Title attributes and the detail items' own XML.
            XPathDocument document = new XPathDocument(new StringReader(RenderDetailsAsXmlFragment(systemCheckResult)));

            StringBuilder builderForOutput = new StringBuilder();

            // No indentation is applied, so the transform output is written compactly into the
            // StringBuilder using the current UI culture as the format provider.
            XmlTextWriter xmlTextWriter = new XmlTextWriter(new StringWriter(builderForOutput, Thread.CurrentThread.CurrentUICulture));
            xmlTextWriter.Formatting = Formatting.None;
            XsltArgumentList argumentList = new XsltArgumentList();
            // The stylesheet receives the flag as the text "true" or "false". SaveResultsToFile
            // passes false so the check title is not repeated inside its own section.
            argumentList.AddParam("includeTitle", string.Empty, includeTitle ? "true" : "false");
            transform.Transform(document, argumentList, xmlTextWriter);
            // The writer must be flushed and closed before the builder is read, or buffered output
            // could be missing from the returned page.
            xmlTextWriter.Flush();
            xmlTextWriter.Close();

            string result = builderForOutput.ToString();
            // Placeholders produced by the stylesheet are filled here, so the page carries the
            // same font and colours as the other pages.
            result = ReplaceFontSizeAndFamily(result);
            result = ReplaceWindowBackgroundColor(result);
            result = ReplaceControlBackgroundColor(result);

            return result;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Hard to avoid, but acceptable.")]
        public void SaveResultsToFile(string resultsFilePath, DateTime completionDateTime, ReadOnlyCollection<SystemCheckInfo> systemCheckInfo)
        {
            // Creates every missing folder on the path and does nothing if it already exists, so
            // the writer below can open the file.
            Directory.CreateDirectory(Path.GetDirectoryName(resultsFilePath));
            // Passing false overwrites any existing file rather than appending, and the file is
            // written as UTF-8.
            using (StreamWriter resultsFile = new StreamWriter(resultsFilePath, false, Encoding.UTF8))
            {
                string result = Constants.ResultsFileHtmlDocument;

                string machineName = string.Empty;
                try
                {
                    // The host name is resolved through DNS. If the lookup throws, the error is
                    // swallowed and both {MOTWUri} placeholders are left as they are.
                    machineName = Dns.GetHostEntry(Dns.GetHostName()).HostName;
                    string destinationUNCPath = string.Format("\\\\{0}", machineName);
                    // The length is written as a four-digit, zero-padded number. For example, host
                    // "build01" gives "\\build01", which is 9 characters, so the value is "0009".
                    result = result.Replace("{MOTWUriLength}", destinationUNCPath.Length.ToString("D04"));
                    result = result.Replace("{MOTWUri}", destinationUNCPath);
                }
                catch (Exception)
                {
                    // Ignore any errors
                }

                result = result.Replace("{ResultsFileTitle}", Strings.ResultsFile_Title /*Do not localize*/);
                result = result.Replace("{ResultsFileSummaryHeader}", Strings.ResultsFile_SummaryHeader /*Do not localize*/);
                // The completion time is formatted with the current culture's default date and
                // time pattern.
                result = result.Replace("{ResultsFileScanComplete}", string.Format(Strings.ResultsFile_ScanCompleteFormat /*Do not localize*/, completionDateTime.ToString()));

                // Each pass splices a summary row and a details block into the next-row slots,
                // then fills that check's placeholders. Because Replace changes every occurrence,
                // the values must be filled in the same pass, before the next check's fragments
                // are added.
                for (int systemCheckIndex = 0; systemCheckIndex < systemCheckInfo.Count; systemCheckIndex++)
                {
                    result = result.Replace("{NextSummaryRow}", Constants.ResultsFileSummaryRowHtmlFragment);
                    result = result.Replace("{NextCheckDetails}", Constants.ResultsFileCheckDetailsHtmlFragment);

                    result = result.Replace("{CheckTitle}", systemCheckInfo[systemCheckIndex].SystemCheck.Title);
                    // Bookmarks are zero-based check indexes; for example, the third check gets
                    // "2". The error-log section below uses "ERRORLOG" instead.
                    result = result.Replace("{Bookmark}", systemCheckIndex.ToString());
                    result = result.Replace("{MessageCaption}", Strings.DetailsAreaCaption_Message);
                    result = result.Replace("{StatusCaption}", Strings.DetailsAreaCaption_Status);

                    ISystemCheckResult systemCheckResult = systemCheckInfo[systemCheckIndex].SystemCheckResult;
                    // A check that never produced a result is written as not run, with message,
                    // resolution and additional information left blank.
                    if (systemCheckResult != null)
                    {
                        result = result.Replace("{Message}", systemCheckResult.ResultSummaryDescription);

                        switch (systemCheckResult.ResultCode)
                        {
                            case SystemCheckResultCode.PassedCheck:
                                result = result.Replace("{StatusHtmlFragment}", Constants.ResultsFileSucceededStatusHtmlFragment);
                                result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_Succeeded /*Do not localize*/);
                                result = result.Replace("{ResolutionCaption}", string.Empty);
                                result = result.Replace("{Resolution}", string.Empty);
                                break;

                            case SystemCheckResultCode.SoftErrorEncountered:
                                result = result.Replace("{StatusHtmlFragment}", Constants.ResultsFileFailedStatusHtmlFragment);
                                result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_SoftError /*Do not localize*/);
                                result = result.Replace("{ResolutionCaption}", string.Empty);
                                result = result.Replace("{Resolution}", string.Empty);
                                break;

                            case SystemCheckResultCode.FailedCheck:
                                result = result.Replace("{StatusHtmlFragment}", Constants.ResultsFileFailedStatusHtmlFragment);
                                result = result.Replace("{Status}", Strings.DetailsAreaStatusMessage_Failed /*Do not localize*/);
                                result = result.Replace("{ResolutionCaption}", Strings.DetailsAreaCaption_Resolution /*Do not localize*/);
                                if (systemCheckResult.FailureInfo != null)
                                {
                                    result = result.Replace("{Resolution}", systemCheckResult.FailureInfo.HowToFixProblem);
                                }
                                else
                                {
                                    result = result.Replace("{Resolution}", Strings.Details_NoKnownFix);
                                }

                                break;
                        }

                        // Reuses the on-screen detail page without its title, then parses it as
                        // XML so that only the body's inner markup is copied into the report.
                        string systemCheckResultXmlDetails = AdditionalInformationPage(systemCheckResult, false);

                        XmlDocument systemCheckResultXmlDetailsDOM = new XmlDocument();
                        try
                        {
                            systemCheckResultXmlDetailsDOM.LoadXml(systemCheckResultXmlDetails);
                        }
                        catch (XmlException xmlException)
                        {
                            // A parse failure is logged with the check's title, the exception and
                            // the offending markup. Because these entries go into
                            // Program.ErrorLogMessages, they also appear in the error section
                            // added to this same report.
                            Program.WriteErrorLogMessage(string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.ResultsFile_XmlExceptionDuringAdditionalInformationFormat, // Do not localize
                                systemCheckInfo[systemCheckIndex].SystemCheck.Title));
                            Program.WriteErrorLogException(xmlException);
                            Program.WriteErrorLogMessage(string.Format(
                                CultureInfo.CurrentCulture,
                                Strings.ResultsFile_XmlFormat, // Do not localize
                                systemCheckResultXmlDetails));
                        }

                        // After a failed parse the document is still empty, so the //html/body
                        // selection finds nothing and the else branch blanks both
                        // additional-information placeholders.
                        XPathNavigator xpath = systemCheckResultXmlDetailsDOM.CreateNavigator();
                        XPathNodeIterator nodes = xpath.Select("//html/body");
                        if (nodes.MoveNext())
                        {
                            result = result.Replace("{AdditionalInformationCaption}", Strings.ResultsFile_AdditionalInformation /*Do not localize*/);
                            result = result.Replace("{AdditionalInformation}", nodes.Current.InnerXml);
                        }
                        else
                        {
                            result = result.Replace("{AdditionalInformationCaption}", string.Empty);
                            result = result.Replace("{AdditionalInformation}", string.Empty);
                        }
                    }
                    else
                    {
                        // In this branch the status fragment slot receives the plain not-run text
                        // directly rather than an HTML fragment.
                        result = result.Replace("{StatusHtmlFragment}", Strings.DetailsAreaStatusMessage_NotRun /*Do not localize*/);
                        result = result.Replace("{Message}", string.Empty);
                        result = result.Replace("{ResolutionCaption}", string.Empty);
                        result = result.Replace("{Resolution}", string.Empty);
                        result = result.Replace("{AdditionalInformationCaption}", string.Empty);
                        result = result.Replace("{AdditionalInformation}", string.Empty);
                    }
                }

                // Only the control background colour is filled in for the report. The
                // additional-information markup copied above already had its font and colours
                // applied by AdditionalInformationPage.
                result = ReplaceControlBackgroundColor(result);

                // When errors were logged during the run, one more summary row and details block
                // are added with a fixed title. Otherwise the last next-row slots are removed so
                // no placeholder text remains in the file.
                if (Program.ErrorLogMessages.Count > 0)
                {
                    result = result.Replace("{NextSummaryRow}", Constants.ResultsFileErrorLogSummaryRowHtmlFragment);
                    result = result.Replace("{NextCheckDetails}", Constants.ResultsFileErrorLogCheckDetailsHtmlFragment);
                    result = result.Replace("{CheckTitle}", "Unexpected Execution Conditions Encountered"); // Do not localize
                    result = result.Replace("{Bookmark}", "ERRORLOG");
                    StringBuilder errorLogMessages = new StringBuilder();
                    foreach (string errorLogMessage in Program.ErrorLogMessages)
                    {
                        // Each message is followed by a <br> tag so that the messages appear on
                        // separate lines in the report.
                        errorLogMessages.AppendFormat(CultureInfo.CurrentCulture, "{0}<br>", errorLogMessage);
                    }

                    result = result.Replace("{Message}", errorLogMessages.ToString());
                }
                else
                {
                    result = result.Replace("{NextSummaryRow}", string.Empty);
                    result = result.Replace("{NextCheckDetails}", string.Empty);
                }

                result = result.Replace("ssv-check://showhelp/file://", "file:///");
                result = result.Replace("ssv-check://showhelp/", "file:///");

                resultsFile.Write(result);
            }
        }

        /// <summary>
        /// The window background colour goes to {WindowBackgroundColor}, and the next method sends
        /// the control colour to {ControlBackgroundColor}. Both are read from SystemColors on each
        /// call, so they follow the current Windows theme.
        /// </summary>
        private static string ReplaceWindowBackgroundColor(string result)
        {
            return ReplaceBackgroundColor(result, "{WindowBackgroundColor}", SystemColors.Window);
        }

        private static string ReplaceControlBackgroundColor(string result)
        {
            return ReplaceBackgroundColor(result, "{ControlBackgroundColor}", SystemColors.Control);
        }

        /// <summary>
        /// Writes the colour as six uppercase hex digits in red, green, blue order with no leading
        /// "#" and no alpha channel. For example, R=240, G=240, B=240 becomes "F0F0F0".
        /// </summary>
        private static string ReplaceBackgroundColor(string result, string tag, Color replacementColor)
        {
            return result.Replace(
                tag,
                replacementColor.R.ToString("X2", CultureInfo.InvariantCulture) +
                replacementColor.G.ToString("X2", CultureInfo.InvariantCulture) +
                replacementColor.B.ToString("X2", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Uses the font values captured by the constructor, so every page rendered by one instance
        /// uses the same font size and family.
        /// </summary>
        private string ReplaceFontSizeAndFamily(string result)
        {
            return result
                .Replace("{FontSizeInPoints}", _fontSizeInPoints)
                .Replace("{FontFamilyName}", _fontFamilyName);
        }

        /// <summary>
        /// Writes the check's Id and Title as attributes of a SystemCheck root element. Each detail
        /// item then writes its own XML into the shared writer, and the root is closed after all
        /// items have been written.
        /// </summary>
        private static string RenderDetailsAsXmlFragment(ISystemCheckResult systemCheckResult)
        {
            StringWriter stringWriter = new StringWriter(Thread.CurrentThread.CurrentUICulture);
            XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartElement("SystemCheck");
            xmlWriter.WriteStartAttribute("Id");
            xmlWriter.WriteValue(systemCheckResult.SystemCheckId);
            xmlWriter.WriteEndAttribute();

            xmlWriter.WriteStartAttribute("Title");
            xmlWriter.WriteValue(systemCheckResult.SystemCheckTitle);
            xmlWriter.WriteEndAttribute();

            ReadOnlyCollection<IDetailsItem> detailsItems = systemCheckResult.DetailItems;
            // A null or empty detail list produces a single Item element with a fixed English
            // message, so the stylesheet always has at least one item to render.
            if (detailsItems != null && detailsItems.Count > 0)
            {
                foreach (IDetailsItem detailsItem in detailsItems)
                {
                    detailsItem.RenderAsXml(xmlWriter);
                }
            }
            else
            {
                xmlWriter.WriteStartElement("Item");
                xmlWriter.WriteValue("No additional information was provided.");
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();

            // Flushing and closing the writer completes all pending output before the
            // StringWriter's text is returned.
            xmlWriter.Flush();
            xmlWriter.Close();
            return stringWriter.ToString();
        }
    }
}
