// Stand-in for the GL posting service, the other program that the routing catalog
// GL\glMessagingd.xml names for the GL messages of Sage.Business.CRE.GeneralLedger: Post
// (ReserveResources, Process, ReleaseResources), ValidateAccounts and ValidateAccountingDate.
// It checks accounts and accounting dates against the chart and fiscal calendar of its settings
// file GLPostingService.xml, writes the batches it posts to a recap file, and answers with a
// MessageResponse: Status succeeded, warned or failed, Recap Name, Errors/Error Code Message,
// Warnings/Warning Code Value Level.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using Sage.Messaging;

namespace Sage.GL.PostingService
{
    public class GLPostingTarget : IMessageResponder
    {
        private readonly Hashtable _activeAccounts = new Hashtable();
        private readonly ArrayList _fiscalYears = new ArrayList();
        private readonly string _recapFolder;
        private XmlElement _reservation;
        private ArrayList _errors;
        private ArrayList _warnings;

        public GLPostingTarget()
        {
            XmlDocument settings = new XmlDocument();
            settings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GLPostingService.xml"));
            foreach (XmlElement account in settings.SelectNodes("//Chart/Account"))
            {
                _activeAccounts[account.GetAttribute("Id")] = account.GetAttribute("Inactive") != "true";
            }
            foreach (XmlElement year in settings.SelectNodes("//FiscalCalendar/FiscalYear"))
            {
                _fiscalYears.Add(new DateTime[] { ParseDate(year.GetAttribute("Start")), ParseDate(year.GetAttribute("End")) });
            }
            _recapFolder = settings.DocumentElement.GetAttribute("RecapFolder");
            if (_recapFolder.Length == 0)
            {
                _recapFolder = Path.GetTempPath();
            }
        }

        public string ReceiveMessage(string xmlTypeDescriptor, object argument)
        {
            _errors = new ArrayList();
            _warnings = new ArrayList();
            string recapPath = null;

            // Process sends one Message element per batch, one after another.
            XmlDocument messages = new XmlDocument();
            messages.XmlResolver = null;
            messages.LoadXml("<Messages>" + argument + "</Messages>");
            foreach (XmlElement request in messages.SelectNodes("/Messages/Message/*"))
            {
                switch (request.Name)
                {
                    case "Post":
                        foreach (XmlElement step in request.ChildNodes)
                        {
                            if (step.Name == "ReserveResources")
                            {
                                _reservation = step;
                            }
                            else if (step.Name == "ReleaseResources")
                            {
                                _reservation = null;
                            }
                        }
                        break;
                    case "ValidateAccounts":
                        foreach (XmlElement account in request.SelectNodes("Account"))
                        {
                            CheckAccount(account.GetAttribute("Value"));
                        }
                        break;
                    case "ValidateAccountingDate":
                        CheckDate(request.GetAttribute("Date"));
                        break;
                }
            }

            XmlNodeList batches = messages.SelectNodes("/Messages/Message/Post/Process/Batch");
            if (batches.Count > 0)
            {
                recapPath = Post(batches);
            }
            return Response(recapPath);
        }

        /// <summary>
        /// Checks every transaction of the batches; only when all pass are they written to a new
        /// recap file, whose path is returned.
        /// </summary>
        private string Post(XmlNodeList batches)
        {
            if (_reservation == null)
            {
                _errors.Add(new string[] { "GL104", "The GL posting resources are not reserved." });
                return null;
            }

            foreach (XmlElement transaction in batches[0].OwnerDocument.SelectNodes("//Process/Batch/TransactionList/Transaction"))
            {
                CheckDate(transaction.GetAttribute("AccountingDate"));
                decimal amount;
                if (!decimal.TryParse(transaction.GetAttribute("Amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                {
                    _errors.Add(new string[] { "GL103", String.Format("The amount '{0}' is not a number.", transaction.GetAttribute("Amount")) });
                    continue;
                }

                // Each entry posts the transaction's amount to its account, as a debit or a credit.
                decimal balance = 0;
                foreach (XmlElement entry in transaction.ChildNodes)
                {
                    CheckAccount(entry.GetAttribute("Account"));
                    if (entry.Name == "Debit")
                    {
                        balance += amount;
                    }
                    else if (entry.Name == "Credit")
                    {
                        balance -= amount;
                    }
                    else
                    {
                        _errors.Add(new string[] { "GL105", String.Format("The entry type {0} is neither Debit nor Credit.", entry.Name) });
                    }
                }
                if (balance != 0)
                {
                    _errors.Add(new string[] { "GL102", String.Format("The transaction of {0} in journal {1} does not balance.", transaction.GetAttribute("AccountingDate"), transaction.GetAttribute("Journal")) });
                }
            }
            if (_errors.Count > 0)
            {
                return null;
            }

            XmlDocument recap = new XmlDocument();
            XmlElement root = recap.CreateElement("Recap");
            recap.AppendChild(root);
            root.SetAttribute("Posted", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            foreach (XmlAttribute option in _reservation.Attributes)
            {
                root.SetAttribute(option.Name, option.Value);
            }
            foreach (XmlElement batch in batches)
            {
                root.AppendChild(recap.ImportNode(batch, true));
            }
            string recapPath = Path.Combine(_recapFolder, "GLRecap-" + Guid.NewGuid().ToString("N") + ".xml");
            recap.Save(recapPath);
            return recapPath;
        }

        private void CheckAccount(string account)
        {
            object active = _activeAccounts[account];
            if (active == null)
            {
                _errors.Add(new string[] { "GL100", String.Format("Account {0} is not in the chart of accounts.", account) });
            }
            else if (!(bool)active)
            {
                _warnings.Add(new string[] { "GL200", String.Format("Account {0} is inactive.", account) });
            }
        }

        private void CheckDate(string date)
        {
            DateTime accountingDate;
            if (DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out accountingDate))
            {
                foreach (DateTime[] year in _fiscalYears)
                {
                    if (accountingDate >= year[0] && accountingDate <= year[1])
                    {
                        return;
                    }
                }
            }
            _errors.Add(new string[] { "GL101", String.Format("The accounting date {0} is outside the fiscal calendar.", date) });
        }

        private string Response(string recapPath)
        {
            StringWriter text = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(text);
            writer.WriteStartElement("MessageResponse");
            writer.WriteAttributeString("Status", _errors.Count > 0 ? "failed" : _warnings.Count > 0 ? "warned" : "succeeded");
            if (recapPath != null)
            {
                writer.WriteStartElement("Recap");
                writer.WriteAttributeString("Name", recapPath);
                writer.WriteEndElement();
            }
            WriteMessages(writer, "Errors", "Error", "Message", _errors);
            WriteMessages(writer, "Warnings", "Warning", "Value", _warnings);
            writer.WriteEndElement();
            return text.ToString();
        }

        private static void WriteMessages(XmlTextWriter writer, string listName, string name, string textName, ArrayList messages)
        {
            if (messages.Count == 0)
            {
                return;
            }
            writer.WriteStartElement(listName);
            foreach (string[] message in messages)
            {
                writer.WriteStartElement(name);
                writer.WriteAttributeString("Code", message[0]);
                writer.WriteAttributeString(textName, message[1]);
                if (name == "Warning")
                {
                    writer.WriteAttributeString("Level", "1");
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static DateTime ParseDate(string date)
        {
            return DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
