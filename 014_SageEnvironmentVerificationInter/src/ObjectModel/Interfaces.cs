using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Xml;

namespace Sage.Environment.Verification.ObjectModel
{
    public interface ISystemCheck
    {
        /// <summary>Identifies the check (its type's full name); "/include:", "/exclude:" and "/id:" match it.</summary>
        string Id { get; }
        string Category { get; }
        string Title { get; }
        ISystemCheckResult Execute(IArgumentProvider argumentProvider);
        /// <summary>The result reported when the check throws.</summary>
        ISystemCheckResult UnhandledExceptionResult { get; }
        /// <summary>The result reported when the process running the check stops answering.</summary>
        ISystemCheckResult AbnormalTerminationResult { get; }
        /// <summary>Follows an "ssv-check:" link of the check's result page.</summary>
        void HandleNavigationLink(Uri link, IWin32Window owner);
    }

    public interface ISystemCheckFactory
    {
        ReadOnlyCollection<ISystemCheck> CreateSystemChecks();
    }

    public interface IAssemblyCandidateProvider
    {
        /// <summary>Paths or display names of the assemblies that may hold system checks.</summary>
        ReadOnlyCollection<string> GetAssemblyCandidates();
    }

    public interface ISystemCheckResult
    {
        string SystemCheckId { get; }
        string SystemCheckTitle { get; }
        SystemCheckResultCode ResultCode { get; }
        string ResultSummaryDescription { get; }
        SystemCheckFailureInfo FailureInfo { get; }
        ReadOnlyCollection<IDetailsItem> DetailItems { get; }
    }

    public interface IDetailsItem
    {
        void RenderAsXml(XmlWriter writer);
    }

    public interface IProblemFixerInfo
    {
        /// <summary>"Type.Full.Name, Assembly display name" of the IProblemFixer.</summary>
        string TypeName { get; }
        /// <summary>"/p:Name=value" arguments added for the fixer.</summary>
        ReadOnlyCollection<string> Arguments { get; }
        AutoFixBehavior AutoFixBehavior { get; }
        ElevationRequirement ElevationRequirement { get; }
    }

    /// <summary>
    /// Fixes a problem found by a check; implementations derive from MarshalByRefObject so the child process can publish them.
    /// </summary>
    public interface IProblemFixer
    {
        IProblemFixerResult Execute(IArgumentProvider argumentProvider);
        IProblemFixerResult AbnormalExecutionResult { get; }
    }

    public interface IProblemFixerResult
    {
        ProblemFixerStatus Status { get; }
        /// <summary>Shown instead of the standard message when not null.</summary>
        string UserMessageOverride { get; }
    }

    public interface IArgumentProvider
    {
        string GetStringArgument(string argumentName, string promptCaption, string promptMessage, string controlLabel);
        string GetChoiceArgument(string argumentName, string promptCaption, string promptMessage, string controlLabel, string[] choices);
        bool GetBooleanArgument(string argumentName, string promptCaption, string promptMessage);
        void AddSupplementalArguments(ReadOnlyCollection<string> arguments);
        void RemoveSupplementalArguments(ReadOnlyCollection<string> arguments);
    }
}
