/*
 * Sets the UI culture at construction from the best available resource language for the app's
 * satellite assembly. At startup it picks a main font per language, stores the culture name and
 * LCID in static fields, and applies the preferred UI languages. Unhandled dispatcher exceptions
 * are traced only when enabled, then marked handled so the app keeps running.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.IO;
using PelriZo;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Windows.Threading;
using System.Windows.Media;

namespace PelriZo
{
    public partial class App : Application
    {
      /// <summary>
      /// When true, the unhandled-exception handler writes each exception to the trace listeners;
      /// otherwise exceptions are dropped without output.
      /// </summary>
      public static bool bDebugMessages = false;
      /// <summary>
      /// Default value until App_Startup overwrites it with the current thread culture name.
      /// </summary>
      public static string AppLanguage = "en-US";
      /// <summary>
      /// Stays 1033 if converting AppLanguage to an LCID fails in App_Startup.
      /// </summary>
      public static Int32 AppLangID = 1033; // en-US

        public App()
        {

            #region Language File Detection

  	        // Buffer capacity in characters, passed both as BufSize and as the starting
  	        // RequiredBufLen.
  	        Int32 nMsgBuffLen = 85;
	        StringBuilder LangNameBuf = new StringBuilder(nMsgBuffLen);
            Int32 RequiredBufLen = LangNameBuf.Capacity;
            String AssemblyName = System.IO.Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
            AssemblyName = AssemblyName.Replace(".vshost", "");  // strip the Visual Studio hosting process suffix (X.vshost.exe)
            // For example, a process named PelriZo.exe checks for "PelriZo.resources.dll".
            String LangFile = AssemblyName + ".resources.dll" ;

	        // Only a non-negative return counts as success; the language name, software ID and
	        // fallback names are passed as null.
	        if (CTLoadRsLibrary.CTGetBestAvailableLanguageToUseForFile
 				    (LangFile,
					 null,
					 null,
					 null,
					 LangNameBuf,
					 LangNameBuf.Capacity,
					 ref RequiredBufLen) >= 0)
            {
	            string strLangName = LangNameBuf.ToString();
	            // An empty result leaves the thread's cultures as they were.
	            if ( strLangName != "")
	            {
		            CultureInfo ci =
			            new CultureInfo(strLangName);

		            // Initialize the thread's culture 
		            Thread.CurrentThread.CurrentCulture = ci;
		            Thread.CurrentThread.CurrentUICulture = ci;
	            }

            }

            #endregion

            // Registered in the constructor so exceptions from any later dispatcher work, startup
            // included, reach the handler.
            Current.DispatcherUnhandledException +=
                new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }



        private void App_Startup(object sender, StartupEventArgs e)
        {
            // Sets the main font family for the different languages here.

            AppLanguage = System.Threading.Thread.CurrentThread.CurrentCulture.Name;

            // On this branch only the four listed languages get a font; any other culture keeps
            // the MainFontFamily already in the resources.
            if (Environment.OSVersion.Version.Major >= 10) // Windows 10
            {
                if (AppLanguage.CompareTo ("zh-CN") == 0)
                // Simplified Chinese in the Mainland
                {
                    // A failure is swallowed, so the existing MainFontFamily resource stays in
                    // effect.
                    try
                    {
                        Resources["MainFontFamily"] = new FontFamily("Microsoft YaHei UI");
                    }
                    catch (Exception) {;}
                }

                else if (AppLanguage.CompareTo("zh-TW") == 0)
                // Traditional Chinese , e.g. Taiwan
                {
                    try
                    {
                        Resources["MainFontFamily"] = new FontFamily("Microsoft JhengHei UI");
                    }
                    catch (Exception) { ;}
                }

                else if (AppLanguage.CompareTo("ja-JP") == 0)
                {
                    try
                    {
                        Resources["MainFontFamily"] = new FontFamily("Yu Gothic UI");
                    }
                    catch (Exception) { ;}
                }

                else if (AppLanguage.CompareTo("ko-KR") == 0)
                {
                    try
                    {
                        Resources["MainFontFamily"] = new FontFamily("Malgun Gothic");
                    }
                    catch (Exception) { ;}
                }

            }
            else // older Windows versions
            {
                // Below major version 10, every language uses this font.
                try
                {
                    Resources["MainFontFamily"] = new FontFamily("Segoe UI");
                }
                catch (Exception) { ;}
            }
   
            Int32 langid = 0;

            if (CTLoadRsLibrary.CTConvertLocaleNameToLCID
                 (AppLanguage, ref langid) >= 0)
             
            {
                AppLangID = langid;
            }

            // Passes null for the language, software ID and fallbacks, with the
            // process-else-thread scope; the return value is not checked.
            CTLoadRsLibrary.CTSetPreferredUILanguages
                             (null,
                              null,
                              null,
                              CTLoadRsLibrary.CTSETPREFERREDUILANGUAGES.CTSETPREFERREDUILANGUAGES_ProcessElseThread);

        }






        private void App_DispatcherUnhandledException(
            object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            Trace.WriteLineIf(bDebugMessages, e.Exception.ToString());
            // Setting Handled keeps WPF from shutting the application down over this exception.
            e.Handled = true;
        }

    }



}
