/*
 * Stand-in for the language library CTLoadRs.dll (the four functions the programs call, as declared in
 * 002_PelriZo/src/CTLoadRsLibrary.cs). Built on the Windows locale and MUI language APIs. Language lists
 * (FallbackLangNames) are double-null-terminated multi-strings, as the Windows MUI functions use them.
 * Results: 0 or more is success, a negative value is a failure. The selector offers no other language, so
 * it always reports no change.
 */
#define _WIN32_WINNT 0x0601
#include <windows.h>
#include <wchar.h>

#define CTLOADRS_API __declspec(dllexport) int __cdecl

/* Returns nonzero when <exe folder>\<ALangName>\<ALangFile> exists. */
static int LangFileExists(const wchar_t *ALangFile, const wchar_t *ALangName)
{
    wchar_t path[MAX_PATH * 2];
    DWORD len = GetModuleFileNameW(NULL, path, MAX_PATH);
    wchar_t *slash = wcsrchr(path, L'\\');
    if (len == 0 || slash == NULL || wcslen(ALangName) + wcslen(ALangFile) + 2 > MAX_PATH)
        return 0;
    wcscpy(slash + 1, ALangName);
    wcscat(slash + 1, L"\\");
    wcscat(slash + 1, ALangFile);
    return GetFileAttributesW(path) != INVALID_FILE_ATTRIBUTES;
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
 * Picks the language whose resource file (<exe folder>\<language>\LangFile) exists, trying in turn LangName,
 * the user's preferred UI languages, the user's default locale and FallbackLangNames. An empty name (result 0)
 * means no language-specific file is there, so the built-in resources are used. SoftwareID is not used.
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
    int ok = 0;

    if (LangName != NULL)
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

/* No other resource language is offered, so the selector reports no change (DialogBoxResult 0). */
CTLOADRS_API CTLaunchResourceLanguageSelector(HWND Hwnd, const wchar_t *SoftwareID,
    const wchar_t *SoftwareFriendlyName, const wchar_t *DialogCaptionText, const wchar_t *DialogBodyText,
    int *DialogBoxResult)
{
    *DialogBoxResult = 0;
    return 0;
}
