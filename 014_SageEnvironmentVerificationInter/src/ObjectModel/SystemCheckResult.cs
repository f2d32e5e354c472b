using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sage.Environment.Verification.ObjectModel
{
    /// <summary>
    /// Result of one run of a check. Serializable, so it travels back from the child process.
    /// </summary>
    [Serializable]
    public sealed class SystemCheckResult : ISystemCheckResult
    {
        private SystemCheckResult(ISystemCheck systemCheck, SystemCheckResultCode resultCode, string resultSummaryDescription,
            ReadOnlyCollection<string> resultDetails, SystemCheckFailureInfo failureInfo)
        {
            _systemCheckId = systemCheck.Id;
            _systemCheckTitle = systemCheck.Title;
            _resultCode = resultCode;
            _resultSummaryDescription = resultSummaryDescription;
            _failureInfo = failureInfo;

            // The details the check gathered while it ran come first, then the given lines.
            SystemCheck baseSystemCheck = systemCheck as SystemCheck;
            if (baseSystemCheck != null)
            {
                _detailItems.AddRange(baseSystemCheck.DetailItems);
            }
            if (resultDetails != null)
            {
                foreach (string resultDetail in resultDetails)
                {
                    _detailItems.Add(new TextDetailsItem(resultDetail));
                }
            }
        }

        public static SystemCheckResult CreatePassResult(ISystemCheck systemCheck, string resultSummaryDescription)
        {
            return new SystemCheckResult(systemCheck, SystemCheckResultCode.PassedCheck, resultSummaryDescription, null, null);
        }

        public static SystemCheckResult CreateFailResult(ISystemCheck systemCheck, string resultSummaryDescription,
            SystemCheckFailureInfo failureInfo)
        {
            return new SystemCheckResult(systemCheck, SystemCheckResultCode.FailedCheck, resultSummaryDescription, null, failureInfo);
        }

        public static SystemCheckResult CreateFailResult(ISystemCheck systemCheck, string resultSummaryDescription,
            ReadOnlyCollection<string> resultDetails, SystemCheckFailureInfo failureInfo)
        {
            return new SystemCheckResult(systemCheck, SystemCheckResultCode.FailedCheck, resultSummaryDescription, resultDetails, failureInfo);
        }

        public string SystemCheckId
        {
            get { return _systemCheckId; }
        }

        public string SystemCheckTitle
        {
            get { return _systemCheckTitle; }
        }

        public SystemCheckResultCode ResultCode
        {
            get { return _resultCode; }
        }

        public string ResultSummaryDescription
        {
            get { return _resultSummaryDescription; }
        }

        public SystemCheckFailureInfo FailureInfo
        {
            get { return _failureInfo; }
        }

        public ReadOnlyCollection<IDetailsItem> DetailItems
        {
            get { return _detailItems.AsReadOnly(); }
        }

        private readonly string _systemCheckId;
        private readonly string _systemCheckTitle;
        private readonly SystemCheckResultCode _resultCode;
        private readonly string _resultSummaryDescription;
        private readonly SystemCheckFailureInfo _failureInfo;
        private readonly List<IDetailsItem> _detailItems = new List<IDetailsItem>();
    }

    /// <summary>
    /// What the user can do about a failure, and the fixer that can do it automatically.
    /// </summary>
    [Serializable]
    public sealed class SystemCheckFailureInfo
    {
        public SystemCheckFailureInfo(string howToFixProblem)
            : this(howToFixProblem, null)
        {
        }

        public SystemCheckFailureInfo(string howToFixProblem, IProblemFixerInfo problemFixerInfo)
        {
            _howToFixProblem = howToFixProblem;
            _problemFixerInfo = problemFixerInfo;
        }

        public string HowToFixProblem
        {
            get { return _howToFixProblem; }
        }

        public IProblemFixerInfo ProblemFixerInfo
        {
            get { return _problemFixerInfo; }
        }

        private readonly string _howToFixProblem;
        private readonly IProblemFixerInfo _problemFixerInfo;
    }
}
