/*
 * Static front end that sends log messages to a remote host. The level methods join their
 * arguments into one space-separated string and pass it, with its level, to
 * LogSender.SendWithStack. StartRemoteLog or one of its shorter overloads must set up LogSender
 * first, and messages are only sent while Enabled is true. ScreenShot goes straight to LogSender.
 */
using UnityEngine;
using System;
using System.Text;

namespace NetLog
{
	public class Log {

		public const int DEDAULT_LIMIT_PROCESSING_TIME = 300;	// ms
		public const int DEFAULT_PORT = 5656;
		
		/// <summary>
		/// Starts false, so every level method does nothing until Enabled is set to true, whether
		/// or not the remote log was started.
		/// </summary>
		static private bool enabled = false;
		
		static public bool Enabled{
			set{enabled = value;}
			get{return enabled;}
		}
		
		
		private static void outLog(LogSender.LogLevel iType, System.Object[] Strs ){
			if(!Enabled)return;
			
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			
			// Each argument gets a leading space, and the first space is removed afterwards, so
			// d("x", null, 3) gives "x null 3".
			foreach(System.Object ostr in Strs )
			{
				sb.Append(" ");
				if(ostr == null)sb.Append("null");
				else sb.Append( ostr.ToString() );
			}
			sb.Remove(0,1);
			string str = sb.ToString();
			
			// A level outside the six listed cases sends nothing.
			switch(iType)
			{
				case LogSender.LogLevel.Verborse:
				LogSender.SendWithStack(LogSender.LogLevel.Verborse, str);
				break;
				case LogSender.LogLevel.Debug:
				LogSender.SendWithStack(LogSender.LogLevel.Debug, str);
				break;
				case LogSender.LogLevel.Info:
				LogSender.SendWithStack(LogSender.LogLevel.Info, str);
				break;
				case LogSender.LogLevel.Warn:
				LogSender.SendWithStack(LogSender.LogLevel.Warn, str);
				break;
				case LogSender.LogLevel.Error:
				LogSender.SendWithStack(LogSender.LogLevel.Error, str);
				break;
				case LogSender.LogLevel.Fatal:
				LogSender.SendWithStack(LogSender.LogLevel.Fatal, str);
				break;
			}
		}
		/// <summary>
		/// The Ez overloads always ask for stack traces. They use port 5656 unless a port is given,
		/// and always use the 300 ms time limit.
		/// </summary>
		public static bool StartRemoteLogEz( string iHost , GameObject iTarget ){
			return StartRemoteLog(iHost, DEFAULT_PORT, DEDAULT_LIMIT_PROCESSING_TIME, true, null, iTarget);
		}
		public static bool StartRemoteLogEz( string iHost , int iPort, GameObject iTarget ){
			return StartRemoteLog(iHost, iPort, DEDAULT_LIMIT_PROCESSING_TIME, true, null, iTarget);
		}
		public static bool StartRemoteLogEz( string iHost , LogSender.OnConnect iOnConnect, GameObject iTarget ){
			return StartRemoteLog(iHost, DEFAULT_PORT, DEDAULT_LIMIT_PROCESSING_TIME, true, iOnConnect, iTarget);
		}
		public static bool StartRemoteLogEz( string iHost , int iPort, LogSender.OnConnect iOnConnect, GameObject iTarget ){
			return StartRemoteLog(iHost, iPort, DEDAULT_LIMIT_PROCESSING_TIME, true, iOnConnect, iTarget);
		}
		public static bool StartRemoteLog( string iHost , int iPort, int iLimitTime, bool iNeedStackTrace , LogSender.OnConnect iOnConnect, GameObject iTarget  ){
			
			bool success = true;
			
			// Any exception from LogSender.Init is swallowed and shows up only as a false return.
			try {
				LogSender.Init(iHost, iPort, iLimitTime, iNeedStackTrace, iOnConnect, iTarget);	
			} catch {
				success = false;
			}
			
			return success;
		}
		
		
		public static void v(params System.Object[]  Strs){
			
			outLog(LogSender.LogLevel.Verborse, Strs);
		}
		public static void d(params System.Object[]  Strs){
			
			outLog(LogSender.LogLevel.Debug, Strs);
		}
		public static void i(params System.Object[]  Strs){
			
			outLog(LogSender.LogLevel.Info, Strs);
		}
		public static void w(params System.Object[]  Strs){
			
			outLog(LogSender.LogLevel.Warn, Strs);
		}
		public static void e(params System.Object[]  Strs){
			
			outLog(LogSender.LogLevel.Error, Strs);
		}
		public static void f(params System.Object[]  Strs){
			
			outLog(LogSender.LogLevel.Fatal, Strs);
		}
		public static void ScreenShot()
		{
			LogSender.ScreenShot();
		}
	}
}
