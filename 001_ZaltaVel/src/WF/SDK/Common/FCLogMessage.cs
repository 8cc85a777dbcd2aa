/*
 * Holds one log record: UTC time, message text, severity and where it came from (machine, process,
 * module, user). The record can be written as a one-line XML fragment, read back from one, or
 * written as a delimited row with a matching header. ToXMLString and Parse use the same element
 * names, but the XML does not carry UtcDate, so a parsed record gets the time at which it was
 * parsed.
 */
using System;
using System.Security;
using System.Xml;
using ZaltaVel.OSA.App;

namespace WF.SDK.Common
{
	[Serializable]
	public class FCLogMessage
	{
		/// <summary>
		/// This is set when the object is created; Parse does not restore it.
		/// </summary>
		public DateTime UtcDate      = DateTime.UtcNow;
		public string   Message      = "";
		public LogSeverity Severity  = LogSeverity.Status;

		public string MachineName = "";
		public string ProcessName = "";
		public string ModuleName  = "";
		public string UserName    = "";
		

		public FCLogMessage() { }

		public FCLogMessage(string message, string moduleName = null, LogSeverity? severity = null, string user = null, string machineName = null, string processName = null) {

			Message      = message;

			ModuleName   = string.IsNullOrEmpty(moduleName) ? "" : moduleName;
			Severity     = severity ?? LogSeverity.Status;

			// An empty or null user, machine or process falls back to the AppConfig value for the
			// current environment.
			UserName    = string.IsNullOrEmpty(user) ? AppConfig.WindowsUserName : user;
            MachineName = string.IsNullOrEmpty(machineName) ? AppConfig.LocalHostName : machineName;
            ProcessName = string.IsNullOrEmpty(processName) ? AppConfig.ProcessName : processName;

		}

		public FCLogMessage(Exception e, string moduleName = null, LogSeverity? severity = null, string user = null, string machineName = null, string processName = null) : this("Exception: " + e.ToString(), moduleName, severity, user, machineName, processName)
		{
		}


		public static FCLogMessage Parse(string traceLine) {

			// A line without the root tag gives null rather than an error.
			if (traceLine.IndexOf("<WfT>") == -1) {
				return null;
			}

			var msg = new FCLogMessage();
			var doc = new XmlDocument();
			// With no resolver set, loading does not fetch any external resource the text may
			// point to.
			doc.XmlResolver = null;
			
			// Text that is not well-formed XML makes this throw.
			doc.LoadXml(traceLine);
				

			XmlNode node = null;

			node				= doc.SelectSingleNode("/WfT/Msg");
			msg.Message         = node.InnerText;
			
			node         = doc.SelectSingleNode("/WfT/Sev");
			// This reads the enum name that ToXMLString writes with Severity.ToString(), and
			// throws if the name is unknown.
			msg.Severity = (LogSeverity) Enum.Parse(typeof(LogSeverity), node.InnerText);

			node             = doc.SelectSingleNode("/WfT/HN");
			msg.MachineName  = node.InnerText;
			
			node             = doc.SelectSingleNode("/WfT/PN");
			msg.ProcessName  = node.InnerText;
			
			node             = doc.SelectSingleNode("/WfT/MN");
			msg.ModuleName   = node.InnerText;
			
			node             = doc.SelectSingleNode("/WfT/U");
			msg.UserName     = node.InnerText;
				
			return msg;
			
		}



		public override string ToString()
		{
			return ToXMLString();
		}

		//-----------------------
		//XMLString
		//-----------------------
		public string ToXMLString() {

			// Severity is not escaped because it is always an enum name. The other fields pass
			// through SecurityElement.Escape, and Parse gets the original text back because
			// InnerText decodes the entities.
			string lineFmt	= "<WfT><Msg>{0}</Msg><Sev>{1}</Sev><HN>{2}</HN><PN>{3}</PN><MN>{4}</MN><U>{5}</U></WfT>";
			string line		= string.Format(lineFmt,
				SecurityElement.Escape(Message),
				Severity.ToString(),
				SecurityElement.Escape(MachineName),
				SecurityElement.Escape(ProcessName),
				SecurityElement.Escape(ModuleName),
				SecurityElement.Escape(UserName)
			);

			return line;
		}

		//-----------------------
		//CSV
		//-----------------------
		public string ToDelimitedRowString(string delimiter=",", string escape="\"") {
			
			// The date uses the current culture's short date and short time, so seconds are
			// dropped.
			string[] s = {
				AddEscape(UtcDate.ToShortDateString() + " " + 
				          UtcDate.ToShortTimeString(), escape),
				AddEscape(Message, escape),
				AddEscape(Severity.ToString(), escape),
				AddEscape(MachineName, escape),
				AddEscape(ProcessName, escape),
				AddEscape(ModuleName, escape),
				AddEscape(UserName, escape),
			};

			return string.Join(delimiter, s);

		}

        public string ToDelimitedColumnString(string delimiter=",", string escape="\"") {

            // The headers follow the same order as the columns in ToDelimitedRowString.
            string[] s = {
                AddEscape("Dtm", escape),
                AddEscape("Msg", escape),
                AddEscape("Sev", escape),
                AddEscape("HN", escape),
                AddEscape("PN", escape),
                AddEscape("MN", escape),
                AddEscape("U", escape),
            };

            return string.Join(delimiter, s);

        }

		/// <summary>
		/// A null or empty escape returns the item as it is. Otherwise an escape inside the item is
		/// doubled, as CSV does with quotes.
		/// </summary>
		private string AddEscape(string item, string escape=null) {
			
			if (string.IsNullOrEmpty(escape)) {
				return item;
			} else {
				// With escape `"` and item `a"b`, the result is `"a""b"`. A null item gives just
				// `""`.
				return escape + item?.Replace(escape, escape + escape) + escape;
			}
			
		}


	}
}
