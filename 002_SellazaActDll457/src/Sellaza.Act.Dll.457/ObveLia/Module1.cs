/*
 * Appends numbered, time-stamped lines to two log files in the temporary folder. Each error entry
 * also leaves a main-log line naming its error-log number. The counters live only in memory, so
 * numbering restarts at 1 in each process while the files keep growing.
 */
using System;
using System.IO;

namespace ObveLia {
	//
	// The library's log and error log, in the temporary folder.
	//
	internal static class Module1 {
		static string	m_sLogPath=Path.Combine(Path.GetTempPath(),"SellazaAct7.log");
		static string	m_sErrorLogPath=Path.Combine(Path.GetTempPath(),"SellazaAct7Error.log");
		static int		m_iLogLine=1;
		static int		m_iErrorLogLine=1;

		public static void SellazaLogWrite(string sLogLine) {
			File.AppendAllText(m_sLogPath,"<"+m_iLogLine.ToString()+"> ("+DateTime.Now.ToString()+") "+sLogLine+Environment.NewLine);
			m_iLogLine++;
		}

		public static void SellazaErrorLogWrite(string sLogLine,Exception e) {
			if(e!=null) {
				File.AppendAllText(m_sErrorLogPath,"Encountered exception: "+e.GetType().FullName.ToUpper()+Environment.NewLine);
			}
			File.AppendAllText(m_sErrorLogPath,"<"+m_iErrorLogLine.ToString()+"> ("+DateTime.Now.ToString()+") "+sLogLine+Environment.NewLine);
			SellazaLogWrite("ERROR: See errorlog line "+m_iErrorLogLine.ToString());
			m_iErrorLogLine++;
		}
	}
}
