using System;
using System.Runtime.InteropServices;
using System.Text;


#pragma warning disable 1591

/// <summary>
/// P/Invoke entry points of CTLoadRs.dll. Every import uses Cdecl and CharSet.Unicode, so strings
/// cross as UTF-16 and the caller pops the arguments. Callers in this program treat an int result
/// of 0 or more as success. A StringBuilder or char[] passed as an output buffer is written in
/// place. The size argument beside it is a count of characters, so it must not exceed the buffer's
/// Capacity or Length. Boolean parameters and returns use the default 4-byte Win32 BOOL marshaling,
/// where any nonzero value becomes true. The default-language name comes back as a raw IntPtr and
/// is not converted to a string here.
/// </summary>
public class CTLoadRsLibrary

{
  /// <summary>
  /// The DLL is resolved by the normal native search order on the first call into any of these
  /// imports, not when the class loads. If it is missing, that first call throws
  /// DllNotFoundException.
  /// </summary>
  const String ctloadrs_dll= "CTLoadRs.dll";



  ///  \brief CTLaunchResourceLanguageSelector launches the resource language selector.
  /// 
  ///  \param[in] Hwnd
  ///   A handle to the parent window of the resource language selector.
  ///   
  ///  \param[in] SoftwareID
  ///   Software ID of the software.
  ///   
  ///  \param[in] SoftwareFriendlyName
  ///   Name of the software.
  ///   
  ///  \param[in] DialogCaptionText
  ///   Caption text of the selector dialog.
  /// 
  ///  \param[in] DialogBodyText
  ///   Body text of the selector dialog.
  ///
  ///  \param[out] DialogBoxResult
  ///   The user's action taken in the selector dialog.

  [DllImport(ctloadrs_dll, EntryPoint = "CTLaunchResourceLanguageSelector", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  public static extern int CTLaunchResourceLanguageSelector
                      (IntPtr Hwnd,
                       [MarshalAs(UnmanagedType.LPWStr)] string SoftwareID,
                       [MarshalAs(UnmanagedType.LPWStr)] string SoftwareFriendlyName,
                       [MarshalAs(UnmanagedType.LPWStr)] string DialogCaptionText,
                       [MarshalAs(UnmanagedType.LPWStr)] string DialogBodyText,
                       ref int DialogBoxResult);




  /// <summary>
  /// Passed by value as an int. The members take 0 to 3 in declaration order, so reordering or
  /// inserting members changes the number the native side receives.
  /// </summary>
  public enum CTSETPREFERREDUILANGUAGES {
    /// <summary>
    /// Value 0. App_Startup passes this member.
    /// </summary>
    CTSETPREFERREDUILANGUAGES_ProcessElseThread,
    CTSETPREFERREDUILANGUAGES_Process,
    CTSETPREFERREDUILANGUAGES_Thread,
    CTSETPREFERREDUILANGUAGES_Thread_ForWindowsVistaOnly
  };



  /// \brief CTGetBestAvailableLanguageToUseForFile finds the best available language for a given file
  ///
  /// \param[in] LangFile
  ///   Filename of the file to be checked
  ///
  /// \param[in] LangName
  ///   Language name, or NULL
  /// 
  /// \param[in] SoftwareID
  ///   Software ID of the software, or NULL
  ///   
  /// \param[in] FallbackLangNames
  ///   Fallback language names, or NULL
  ///
  /// \param[out] LangNameBuf
  ///   Receives the language name to be used for the specified file.
  ///   
  /// \param[in] BufSize
  ///    Size of LangNameBuf in characters
  /// 
  /// \param[in,out] RequiredBufLen
  ///    Length of the buffer required for LangNameBuf in characters.
  /// 
  [DllImport(ctloadrs_dll, EntryPoint = "CTGetBestAvailableLanguageToUseForFile", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  public static extern int CTGetBestAvailableLanguageToUseForFile
                      ([MarshalAs(UnmanagedType.LPWStr)] string LangFile,
                       [MarshalAs(UnmanagedType.LPWStr)] string LangName,
                       [MarshalAs(UnmanagedType.LPWStr)] string SoftwareID,
                       [MarshalAs(UnmanagedType.LPWStr)] string FallbackLangNames,
                       [MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder LangNameBuf,
                       int BufSize, ref int RequiredBufLen);





  /// \brief CTSetPreferredUILanguages sets the preferred UI languages of the software.
  ///
  /// \param[in] LangName
  ///   Language name, or NULL
  /// 
  /// \param[in] SoftwareID
  ///   Software ID of the software, or NULL
  ///   
  /// \param[in] FallbackLangNames
  ///   Fallback language names, or NULL
  /// 
  /// \param[in] modeSetPreferredUILanguages
  ///   Scope in which the preferred UI languages are set (process and/or thread)
  ///   
  [DllImport(ctloadrs_dll, EntryPoint = "CTSetPreferredUILanguages", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  public static extern int CTSetPreferredUILanguages
                      ([MarshalAs(UnmanagedType.LPWStr)] string LangName,
                       [MarshalAs(UnmanagedType.LPWStr)] string SoftwareID,
                       [MarshalAs(UnmanagedType.LPWStr)] string FallbackLangNames,
                       CTLoadRsLibrary.CTSETPREFERREDUILANGUAGES modeSetPreferredUILanguages);



  /// \brief CTConvertLocaleNameToLCID provides a function to convert the culture name in LCID
  /// 
  ///
  /// \param[in] LocaleName
  ///   Culture name.
  ///   
  ///
  /// \param[out] LocaleID
  ///   The corresponding language LCID.
  ///   
  [DllImport(ctloadrs_dll, EntryPoint = "CTConvertLocaleNameToLCID", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  public static extern int CTConvertLocaleNameToLCID([MarshalAs(UnmanagedType.LPWStr)] string LocaleName, ref int LocaleID);





  /// \brief  Register a user selected language name for the specified software
  /// 
  /// \param[in] lpcwszSoftwareID
  ///      Software ID of the software/process
  /// 
  /// \param[in] lpcwszLangName
  ///      Language name to be set as user selected language

  [DllImport(ctloadrs_dll, EntryPoint = "CTSetLastSelectedResourceLanguage", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  public static extern int CTSetLastSelectedResourceLanguage([In, MarshalAs(UnmanagedType.LPWStr)] string lpcwszSoftwareID,
                                                             [In, MarshalAs(UnmanagedType.LPWStr)] string lpcwszLangName);
                                                             




  /// \brief  CTCheckWhetherLastUserSelectedLanguageIsAvailable 
  ///         verifies whether the language set as user-selected language
  ///         for the specified software is available
  /// 
  /// \param[in] lpcwszSoftwareID
  ///      Software ID of the software/process
  [DllImport(ctloadrs_dll, EntryPoint = "CTCheckWhetherLastUserSelectedLanguageIsAvailable", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  public static extern Boolean CTCheckWhetherLastUserSelectedLanguageIsAvailable([In, MarshalAs(UnmanagedType.LPWStr)] string lpcwszSoftwareID);





  /// \brief  Get the resource languages of a software available for custom resource language selection
  /// 
  /// \param[in] lpcwszSoftwareID
  ///      Software ID of the software/process
  ///
  /// \param[out] pwszzSoftwareLangAvailBuf 
  ///      Buffer that receives the available languages.
  /// 
  /// \param[in] dwBufLen
  ///      Size, in characters, of the pwszzSoftwareLangAvailBuf buffer.
  /// 
  /// \param[in,out] pdwRequiredBufLen
  ///      Required buffer length for pwszzSoftwareLangAvailBuf.
  /// 
  /// \param[in,out] pfFollowWindowsDefaultIsSupported
  ///      Whether the default follow-Windows strategy is supported.
  /// 
  /// \param[in,out] ppszDefaultSelectedLangNameInCustomResourceSelector
  ///      Default selected language name in the custom resource language selector.

  [DllImport(ctloadrs_dll, EntryPoint = "CTGetSoftwareLanguagesAvailableForCustomResourceLanguageSelector", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  public static extern int CTGetSoftwareLanguagesAvailableForCustomResourceLanguageSelector([In, MarshalAs(UnmanagedType.LPWStr)] string lpcwszSoftwareID,
                                                                                                [Out] char[] pwszzSoftwareLangAvailBuf,
                                                                                                [In]uint dwBufLen,
                                                                                                [In, Out] ref uint pdwRequiredBufLen,
                                                                                                [In, Out] ref Boolean pfFollowWindowsDefaultIsSupported,
                                                                                                [In, Out] ref IntPtr ppszDefaultSelectedLangNameInCustomResourceSelector);

    
    


  /// \brief CTGetNativeLanguageNameFromLocaleName
  /// 
  ///
  /// \param[in] lpcwszLocaleName
  ///   Locale name.
  ///
  /// \param[out] lpwszNativeLanguageNameBuf
  ///   Pointer to the buffer into which the native language name corresponding to lpcwszLocaleName will be copied. 
  ///
  /// \param[in] dwBufLen
  ///   Size, in characters, of the lpwszNativeLanguageNameBuf buffer.
  ///
  /// \param[in,out] pdwRequiredBufLen
  ///   Required buffer length for the native language name.
  /// 

  [DllImport(ctloadrs_dll, EntryPoint = "CTGetNativeLanguageNameFromLocaleName", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  public static extern int CTGetNativeLanguageNameFromLocaleName([In, MarshalAs(UnmanagedType.LPWStr)] string lpcwszLocaleName,
                                                                  [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder lpwszNativeLanguageNameBuf,
                                                                  [In]uint dwBufLen,
                                                                  [In, Out] ref uint pdwRequiredBufLen);


}
