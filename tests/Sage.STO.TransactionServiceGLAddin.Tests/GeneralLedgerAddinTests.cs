/*
 * Tests the GL transaction-service add-in with a session on a local message board. The constructor
 * points LIBRARY_MANIFEST_PARENT_FOLDER at the test output folder, routes the session's validation
 * and warning message ids to one Recorder, stores entity parameters asking for created entries and
 * automatic posting, and calls Setup with the GL file abbreviation. Each test builds a one-batch,
 * two-entry DataSet with Transactions, passes it to ProcessTransactions, and reads the outcome
 * from the session values Results and RecapPath. Dispose deletes any recap file that was recorded.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using Sage.AOF;
using Sage.Business.CRE.GeneralLedger.CommonServices;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;
using Sage.Messaging;
using Sage.STO.TransactionService;
using Sage.STO.TransactionServiceGLAddin;
using Xunit;

namespace Sage.STO.TransactionServiceGLAddin.Tests
{
    public class GeneralLedgerAddinTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own board, session
        /// and add-in.
        /// </summary>
        private readonly LocalMessageBoard _board = new LocalMessageBoard();
        private readonly Recorder _userMessages = new Recorder();
        private readonly GeneralLedgerAddin _addin = new GeneralLedgerAddin();
        private readonly TaskSession _session;

        public GeneralLedgerAddinTests()
        {
            // The routing catalog Config/RoutingCatalogs/GL/glMessagingd.xml is copied beside the tests.
            Environment.SetEnvironmentVariable("LIBRARY_MANIFEST_PARENT_FOLDER", AppDomain.CurrentDomain.BaseDirectory);
            // Both ids go to the same recorder, which prefixes each entry with its message id to
            // tell them apart.
            _board.TargetCache.AddRunningTarget(TaskSession.ValidationMessageId, _userMessages);
            _board.TargetCache.AddRunningTarget(TaskSession.WarningMessageId, _userMessages);
            _session = new TaskSession(_board);
            Hashtable parameters = new Hashtable();
            parameters[GltConstants.ParamCreateEntries] = true;
            parameters[GltConstants.ParamPostingMethod] = GltConstants.PostingMethodAutomatic;
            // The parameters are stored in the session before Setup receives that session.
            _session.AddValue(TransactionService.TransactionService.EntityParametersKey, parameters);
            _addin.Setup(GltConstants.FileAbbr, null, _session);
        }

        public void Dispose()
        {
            // The posting service writes its recap into the temporary folder.
            string recap = _session.GetValue("RecapPath") as string;
            // RecapPath is empty after a failed post and null when nothing was posted; either way
            // the delete is skipped.
            if (!String.IsNullOrEmpty(recap))
            {
                File.Delete(recap);
            }
        }

        [Fact]
        public void BalancedBatchPostsAndItsRecapHoldsItsEntries()
        {
            _addin.ProcessTransactions(Transactions(new DateTime(2026, 6, 30), "6100", "1000"), _session, null);

            Assert.Equal(CommonServiceStatus.OK, Results.status);
            XmlDocument recap = new XmlDocument();
            recap.Load((string)_session.GetValue("RecapPath"));
            // This XPath fixes the recap layout: a Recap root with PostingMethod Automatic, batch
            // B1 as built by Transactions, then its single transaction.
            XmlElement transaction = (XmlElement)recap.SelectSingleNode("/Recap[@PostingMethod='Automatic']/Batch[@BatchId='B1']/TransactionList/Transaction");
            Assert.Equal("2026-06-30", transaction.GetAttribute("AccountingDate"));
            Assert.Equal("6100", ((XmlElement)transaction.SelectSingleNode("Debit")).GetAttribute("Account"));
            Assert.Equal("1000", ((XmlElement)transaction.SelectSingleNode("Credit")).GetAttribute("Account"));
            Assert.Empty(_userMessages.Messages);
            _addin.ReleaseSchema(GltConstants.FileAbbr, _session);
        }

        [Fact]
        public void InvalidAccountsGiveErrorAndProcessStatusThrowsTheServicesMessages()
        {
            // Assert.Throws requires exactly System.Exception, not a subclass.
            Exception error = Assert.Throws<Exception>(() => _addin.ProcessTransactions(Transactions(new DateTime(2026, 6, 30), "9998", "9999"), _session, null));

            // The two errors are joined by a carriage return in entry order: debit 9998 first,
            // then credit 9999.
            string expected = "Account 9998 is not in the chart of accounts.\rAccount 9999 is not in the chart of accounts.";
            Assert.Equal(expected, error.Message);
            Assert.Equal(CommonServiceStatus.Error, Results.status);
            Assert.Equal(2, Results.errorMessages.Count);
            Assert.Equal("GL100", Results.errorMessages[0].code);
            // An empty RecapPath, rather than a missing one, marks that no recap was written.
            Assert.Equal("", _session.GetValue("RecapPath"));
            // The joined message is sent once on the validation id, not once per error.
            Assert.Equal(new[] { TaskSession.ValidationMessageId + ": " + expected }, _userMessages.Messages.ToArray());
        }

        [Fact]
        public void WarningReplyPassesWithItsWarning()
        {
            _addin.ProcessTransactions(Transactions(new DateTime(2026, 6, 30), "6900", "1000"), _session, null);

            // Account 6900 is inactive rather than unknown, so posting still happens: status
            // Warning, a recap file and one warning message.
            Assert.Equal(CommonServiceStatus.Warning, Results.status);
            Assert.Equal("Account 6900 is inactive.", Results.allWarningsString);
            // The level is compared as the string "1".
            Assert.Equal("1", Results.warningMessages[0].level);
            Assert.True(File.Exists((string)_session.GetValue("RecapPath")));
            Assert.Equal(new[] { TaskSession.WarningMessageId + ": Account 6900 is inactive." }, _userMessages.Messages.ToArray());
        }

        [Fact]
        public void ReleaseSchemaReleasesTheReservedResources()
        {
            // Releasing before any posting makes ProcessTransactions throw instead of posting.
            _addin.ReleaseSchema(GltConstants.FileAbbr, _session);

            Exception error = Assert.Throws<Exception>(() => _addin.ProcessTransactions(Transactions(new DateTime(2026, 6, 30), "6100", "1000"), _session, null));
            Assert.Equal("The GL posting resources are not reserved.", error.Message);
        }

        [Fact]
        public void ValidatorFlagsAnAccountAndADateOutsideTheCalendar()
        {
            GLValidator validator = GLValidator.Instance();
            CommonServiceResults results = new CommonServiceResults();

            // The results object is passed by ref, and errorMessages is empty after the passing
            // date check even though the call before it recorded an error.
            Assert.Equal(CommonServiceStatus.OK, validator.ValidateAccount("4000", ref results));
            Assert.Equal(CommonServiceStatus.Error, validator.ValidateAccount("4001", ref results));
            Assert.Equal("Account 4001 is not in the chart of accounts.", results.allErrorsString);
            // 23:00 on 2027-12-31 is still inside the calendar, while 2025-12-31 below is outside;
            // the message shows the date as yyyy-MM-dd with no time.
            Assert.Equal(CommonServiceStatus.OK, validator.ValidateAccountingDate(new DateTime(2027, 12, 31, 23, 0, 0), "4000", ref results));
            Assert.Empty(results.errorMessages);
            Assert.Equal(CommonServiceStatus.Error, validator.ValidateAccountingDate(new DateTime(2025, 12, 31), "4000", ref results));
            Assert.Equal("The accounting date 2025-12-31 is outside the fiscal calendar.", results.allErrorsString);
        }

        private CommonServiceResults Results
        {
            // This is read fresh on each use from the CommonServiceResults stored in the session
            // under "Results".
            get { return (CommonServiceResults)_session.GetValue("Results"); }
        }

        private DataSet Transactions(DateTime date, string debitAccount, string creditAccount)
        {
            // The builder makes the entity DataSet for the GL file abbreviation and this session,
            // and the helper then fills it.
            DataSet transactions = new GLTransactionBuilderUpdater().BuildEntityData(null, GltConstants.FileAbbr, null, null, _session, false, false);
            GLTransactionCreatorHelper helper = new GLTransactionCreatorHelper(transactions);
            // This creates one batch, B1, holding one transaction on the given date; both entries
            // below are added to it through the returned id.
            int transaction = helper.CreateTransaction(helper.CreateBatch("B1", "GL", "Test batch", 1), date, "GJ", "10.50", "Accrual");
            helper.CreateEntry(transaction, "Debit", debitAccount, false, "R1", "R2", "Debit entry");
            helper.CreateEntry(transaction, "Credit", creditAccount, false, "R1", "R2", "Credit entry");
            return transactions;
        }

        private class Recorder : IMessageTarget
        {
            public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

            public void ReceiveMessage(string xmlTypeDescriptor, object argument)
            {
                // The argument must be an Exception; anything else makes the cast throw
                // InvalidCastException.
                Messages.Add(new MessageTypeDescriptorReader(xmlTypeDescriptor).MessageId + ": " + ((Exception)argument).Message);
            }
        }
    }
}
