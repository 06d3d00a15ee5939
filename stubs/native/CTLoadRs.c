/*
 * Stand-in for the language library CTLoadRs.dll (the four functions the programs call, as declared in
 * 002_PelriZo/src/CTLoadRsLibrary.cs). Built on the Windows locale and MUI language APIs. Language lists
 * (FallbackLangNames) are double-null-terminated multi-strings, as the Windows MUI functions use them.
 * Results: 0 or more is success, a negative value is a failure. The selector lets the user pick the program's
 * language; the pick is kept per user in the registry, where CTGetBestAvailableLanguageToUseForFile looks first.
 */
#define _WIN32_WINNT 0x0601
#include <windows.h>
#include <wchar.h>

#define CTLOADRS_API __declspec(dllexport) int __cdecl
#define MAX_LANGS 64
#define IDC_BODY 100
#define IDC_LANGS 101

/* What the selector dialog shows (Names[0] is the built-in language, the empty name) and what was picked. */
typedef struct
{
    const wchar_t *Title;
    const wchar_t *Body;
    wchar_t Current[LOCALE_NAME_MAX_LENGTH];
    wchar_t Names[MAX_LANGS][LOCALE_NAME_MAX_LENGTH];
    int Count;
    int Picked;
} LANGDIALOG;

/* Puts the exe's full path into APath (MAX_PATH * 2 characters) and returns its file name part; NULL on failure. */
static wchar_t *GetExePath(wchar_t *APath)
{
    DWORD len = GetModuleFileNameW(NULL, APath, MAX_PATH);
    wchar_t *slash = (len == 0 || len >= MAX_PATH) ? NULL : wcsrchr(APath, L'\\');
    return slash == NULL ? NULL : slash + 1;
}

/* Returns nonzero when <exe folder>\<ALangName>\<ALangFile> exists. */
static int LangFileExists(const wchar_t *ALangFile, const wchar_t *ALangName)
{
    wchar_t path[MAX_PATH * 2];
    wchar_t *name = GetExePath(path);
    if (name == NULL || wcslen(ALangName) + wcslen(ALangFile) + 2 > MAX_PATH)
        return 0;
    wcscpy(name, ALangName);
    wcscat(name, L"\\");
    wcscat(name, ALangFile);
    return GetFileAttributesW(path) != INVALID_FILE_ATTRIBUTES;
}

/* Reads (AWrite 0) or writes the pick kept for this program, value Language of HKCU\Software\CTLoadRs\<exe file
   name> (AName: LOCALE_NAME_MAX_LENGTH characters, empty = built-in); 0 on failure or when none is kept. */
static int KeptLang(wchar_t *AName, int AWrite)
{
    wchar_t path[MAX_PATH * 2];
    wchar_t key[MAX_PATH + 32] = L"Software\\CTLoadRs\\";
    wchar_t *name = GetExePath(path);
    DWORD size = LOCALE_NAME_MAX_LENGTH * sizeof(wchar_t);
    HKEY hKey;
    LONG err;

    if (name == NULL)
        return 0;
    wcscat(key, name);
    if (!AWrite)
        return RegGetValueW(HKEY_CURRENT_USER, key, L"Language", RRF_RT_REG_SZ, NULL, AName, &size) == ERROR_SUCCESS;
    if (RegCreateKeyExW(HKEY_CURRENT_USER, key, 0, NULL, 0, KEY_SET_VALUE, NULL, &hKey, NULL) != ERROR_SUCCESS)
        return 0;
    err = RegSetValueExW(hKey, L"Language", 0, REG_SZ, (const BYTE *)AName,
        (DWORD)((wcslen(AName) + 1) * sizeof(wchar_t)));
    RegCloseKey(hKey);
    return err == ERROR_SUCCESS;
}

/* Returns the language of ALangName (itself, else its neutral parent such as "de" for "de-DE") whose
   folder holds ALangFile, copied into AFound; 0 when neither has it. */
static int FindLangFile(const wchar_t *ALangFile, const wchar_t *ALangName, wchar_t *AFound)
{
    const wchar_t *dash = wcschr(ALangName, L'-');
    if (ALangName[0] == 0 || wcslen(ALangName) >= LOCALE_NAME_MAX_LENGTH)
        return 0;
    wcscpy(AFound, ALangName);
    if (LangFileExists(ALangFile, AFound))
        return 1;
    if (dash == NULL)
        return 0;
    AFound[dash - ALangName] = 0;
    return LangFileExists(ALangFile, AFound);
}

/* Same as FindLangFile for each name of a multi-string list, in order. */
static int FindLangFileInList(const wchar_t *ALangFile, const wchar_t *ALangNames, wchar_t *AFound)
{
    for (; ALangNames != NULL && ALangNames[0] != 0; ALangNames += wcslen(ALangNames) + 1)
    {
        if (FindLangFile(ALangFile, ALangNames, AFound))
            return 1;
    }
    return 0;
}

/*
 * Picks the language whose resource file (<exe folder>\<language>\LangFile) exists, trying in turn the pick kept
 * by the selector (a kept empty pick, the built-in language, is returned as it is), LangName, the user's
 * preferred UI languages, the user's default locale and FallbackLangNames. An empty name (result 0) means the
 * built-in resources are used. SoftwareID is not used.
 */
CTLOADRS_API CTGetBestAvailableLanguageToUseForFile(const wchar_t *LangFile, const wchar_t *LangName,
    const wchar_t *SoftwareID, const wchar_t *FallbackLangNames, wchar_t *LangNameBuf, int BufSize,
    int *RequiredBufLen)
{
    wchar_t found[LOCALE_NAME_MAX_LENGTH] = L"";
    wchar_t userLangs[1024];
    wchar_t userLocale[LOCALE_NAME_MAX_LENGTH];
    ULONG numLangs = 0;
    ULONG userLangsLen = sizeof(userLangs) / sizeof(userLangs[0]);
    int ok = KeptLang(found, 0) && (found[0] == 0 || LangFileExists(LangFile, found));

    if (!ok && LangName != NULL)
        ok = FindLangFile(LangFile, LangName, found);
    if (!ok && GetUserPreferredUILanguages(MUI_LANGUAGE_NAME, &numLangs, userLangs, &userLangsLen))
        ok = FindLangFileInList(LangFile, userLangs, found);
    if (!ok && GetUserDefaultLocaleName(userLocale, LOCALE_NAME_MAX_LENGTH) > 0)
        ok = FindLangFile(LangFile, userLocale, found);
    if (!ok)
        ok = FindLangFileInList(LangFile, FallbackLangNames, found);
    if (!ok)
        found[0] = 0;

    *RequiredBufLen = (int)wcslen(found) + 1;
    if (BufSize < *RequiredBufLen)
        return -2;
    wcscpy(LangNameBuf, found);
    return 0;
}

/* Converts a locale name such as "en-US" to its LCID (1033). */
CTLOADRS_API CTConvertLocaleNameToLCID(const wchar_t *LocaleName, int *LocaleID)
{
    LCID lcid;
    lcid = LocaleNameToLCID(LocaleName, 0);
    if (lcid == 0)
        return -1;
    *LocaleID = (int)lcid;
    return 0;
}

/*
 * Sets LangName followed by FallbackLangNames as the preferred UI languages. With neither, the preferred
 * list is cleared, so Windows' own order applies. Mode 0 sets them for the process and, if that fails, for
 * the thread; 1 for the process only; 2 and 3 for the thread only. SoftwareID is not used.
 */
CTLOADRS_API CTSetPreferredUILanguages(const wchar_t *LangName, const wchar_t *SoftwareID,
    const wchar_t *FallbackLangNames, int modeSetPreferredUILanguages)
{
    wchar_t langs[1024];
    size_t pos = 0;
    const wchar_t *name;
    ULONG num = 0;
    BOOL ok = FALSE;

    if (LangName != NULL && LangName[0] != 0 && wcslen(LangName) < LOCALE_NAME_MAX_LENGTH)
    {
        wcscpy(langs, LangName);
        pos = wcslen(LangName) + 1;
        num++;
    }
    for (name = FallbackLangNames; name != NULL && name[0] != 0; name += wcslen(name) + 1)
    {
        if (pos + wcslen(name) + 2 > sizeof(langs) / sizeof(langs[0]))
            return -1;
        wcscpy(langs + pos, name);
        pos += wcslen(name) + 1;
        num++;
    }
    langs[pos] = 0;

    if (modeSetPreferredUILanguages == 0 || modeSetPreferredUILanguages == 1)
        ok = SetProcessPreferredUILanguages(MUI_LANGUAGE_NAME, num ? langs : NULL, NULL);
    if ((!ok && modeSetPreferredUILanguages == 0) || modeSetPreferredUILanguages == 2
        || modeSetPreferredUILanguages == 3)
        ok = SetThreadPreferredUILanguages(MUI_LANGUAGE_NAME, num ? langs : NULL, NULL);
    return ok ? 0 : -1;
}

/* Appends to the dialog template at AAt (first aligned to a DWORD) a visible child control of the system class
   AClass (0x0080 button, 0x0082 static, 0x0083 list box) and returns the position after it. */
static WORD *AddDialogItem(WORD *AAt, DWORD AStyle, short AX, short AY, short AWidth, short AHeight, WORD AId,
    WORD AClass, const wchar_t *AText)
{
    DLGITEMTEMPLATE *item = (DLGITEMTEMPLATE *)(((ULONG_PTR)AAt + 3) & ~(ULONG_PTR)3);
    *item = (DLGITEMTEMPLATE){ AStyle | WS_CHILD | WS_VISIBLE, 0, AX, AY, AWidth, AHeight, AId };
    AAt = (WORD *)(item + 1);
    *AAt++ = 0xFFFF;
    *AAt++ = AClass;
    wcscpy((wchar_t *)AAt, AText);
    AAt += wcslen(AText) + 1;
    *AAt++ = 0;
    return AAt;
}

/* Fills the selector dialog from its LANGDIALOG (the current language selected); on OK or Cancel notes the
   selected row in Picked and ends with IDOK or IDCANCEL. */
static INT_PTR CALLBACK LangDialogProc(HWND ADlg, UINT AMsg, WPARAM AWParam, LPARAM ALParam)
{
    LANGDIALOG *dlg = (LANGDIALOG *)GetWindowLongPtrW(ADlg, DWLP_USER);
    wchar_t display[LOCALE_NAME_MAX_LENGTH * 2];
    int i;

    if (AMsg == WM_INITDIALOG)
    {
        dlg = (LANGDIALOG *)ALParam;
        SetWindowLongPtrW(ADlg, DWLP_USER, ALParam);
        SetWindowTextW(ADlg, dlg->Title);
        SetDlgItemTextW(ADlg, IDC_BODY, dlg->Body);
        for (i = 0; i < dlg->Count; i++)
        {
            wcscpy(display, i == 0 ? L"Default (built-in)" : dlg->Names[i]);
            if (i > 0)
                GetLocaleInfoEx(dlg->Names[i], LOCALE_SLOCALIZEDDISPLAYNAME, display, LOCALE_NAME_MAX_LENGTH * 2);
            SendDlgItemMessageW(ADlg, IDC_LANGS, LB_ADDSTRING, 0, (LPARAM)display);
            if (_wcsicmp(dlg->Names[i], dlg->Current) == 0)
                SendDlgItemMessageW(ADlg, IDC_LANGS, LB_SETCURSEL, i, 0);
        }
        return TRUE;
    }
    if (AMsg == WM_COMMAND && (LOWORD(AWParam) == IDOK || LOWORD(AWParam) == IDCANCEL))
    {
        dlg->Picked = (int)SendDlgItemMessageW(ADlg, IDC_LANGS, LB_GETCURSEL, 0, 0);
        EndDialog(ADlg, LOWORD(AWParam));
        return TRUE;
    }
    return FALSE;
}

/*
 * Shows a modal dialog owned by Hwnd (titled DialogCaptionText, else SoftwareFriendlyName) listing the built-in
 * language and each folder beside the exe, named as a valid locale, that holds <exe name without extension>
 * .resources.dll, with the current language (CTGetBestAvailableLanguageToUseForFile's) selected. On OK with
 * another language, the pick is kept (KeptLang) and DialogBoxResult is 1, else 0. SoftwareID is not used.
 */
CTLOADRS_API CTLaunchResourceLanguageSelector(HWND Hwnd, const wchar_t *SoftwareID,
    const wchar_t *SoftwareFriendlyName, const wchar_t *DialogCaptionText, const wchar_t *DialogBodyText,
    int *DialogBoxResult)
{
    LANGDIALOG dlg;
    DWORD tmpl[256];
    DLGTEMPLATE *head = (DLGTEMPLATE *)tmpl;
    WORD *at = (WORD *)(head + 1);
    wchar_t path[MAX_PATH * 2];
    wchar_t langFile[MAX_PATH];
    wchar_t *name = GetExePath(path);
    wchar_t *dot;
    WIN32_FIND_DATAW find;
    HANDLE findHandle;
    INT_PTR rc;
    int len;

    *DialogBoxResult = 0;
    if (name == NULL || wcslen(name) + 16 > MAX_PATH)
        return -1;
    wcscpy(langFile, name);
    dot = wcsrchr(langFile, L'.');
    if (dot != NULL)
        *dot = 0;
    wcscat(langFile, L".resources.dll");

    dlg.Title = (DialogCaptionText != NULL && DialogCaptionText[0] != 0) ? DialogCaptionText : SoftwareFriendlyName;
    dlg.Body = DialogBodyText;
    dlg.Names[0][0] = 0;
    dlg.Count = 1;
    wcscpy(name, L"*");
    findHandle = FindFirstFileW(path, &find);
    if (findHandle != INVALID_HANDLE_VALUE)
    {
        do
        {
            if ((find.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) && dlg.Count < MAX_LANGS
                && wcslen(find.cFileName) < LOCALE_NAME_MAX_LENGTH && IsValidLocaleName(find.cFileName)
                && LangFileExists(langFile, find.cFileName))
                wcscpy(dlg.Names[dlg.Count++], find.cFileName);
        } while (FindNextFileW(findHandle, &find));
        FindClose(findHandle);
    }
    CTGetBestAvailableLanguageToUseForFile(langFile, NULL, NULL, NULL, dlg.Current, LOCALE_NAME_MAX_LENGTH, &len);

    /* Template in dialog units: no menu, default class, empty title (set by LangDialogProc), 8-point shell font. */
    *head = (DLGTEMPLATE){ DS_MODALFRAME | DS_SHELLFONT | DS_CENTER | WS_POPUP | WS_CAPTION | WS_SYSMENU, 0, 4, 0, 0,
        200, 130 };
    at[0] = at[1] = at[2] = 0;
    at[3] = 8;
    wcscpy((wchar_t *)at + 4, L"MS Shell Dlg");
    at += 4 + wcslen(L"MS Shell Dlg") + 1;
    at = AddDialogItem(at, SS_LEFT, 7, 7, 186, 20, IDC_BODY, 0x0082, L"");
    at = AddDialogItem(at, WS_BORDER | WS_VSCROLL | WS_TABSTOP, 7, 30, 186, 70, IDC_LANGS, 0x0083, L"");
    at = AddDialogItem(at, BS_DEFPUSHBUTTON | WS_TABSTOP, 89, 108, 50, 14, IDOK, 0x0080, L"OK");
    AddDialogItem(at, BS_PUSHBUTTON | WS_TABSTOP, 143, 108, 50, 14, IDCANCEL, 0x0080, L"Cancel");

    rc = DialogBoxIndirectParamW(GetModuleHandleW(NULL), head, Hwnd, LangDialogProc, (LPARAM)&dlg);
    if (rc != IDOK && rc != IDCANCEL)
        return -1;
    if (rc == IDCANCEL || dlg.Picked < 0 || _wcsicmp(dlg.Names[dlg.Picked], dlg.Current) == 0)
        return 0;

    if (!KeptLang(dlg.Names[dlg.Picked], 1))
        return -1;
    *DialogBoxResult = 1;
    return 0;
}
