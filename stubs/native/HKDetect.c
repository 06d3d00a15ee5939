/* Stands in for the hotkey library HKDetect.dll: keeps the hotkey table (each entry belongs to an
   endpoint), registers the enabled keys with RegisterHotKey on its own message thread and calls
   the registered callback with the entry whose key was pressed, on the thread that called
   CTInitHotkey (the program's UI thread, through a message-only window made there). Every table
   operation runs on the message thread (sent to its message-only window), so the table needs no
   lock. Like the real library, it keeps the table across runs: every change is saved to the user's
   %LOCALAPPDATA%\HKDetect\Hotkeys.txt, which CTInitHotkey loads and whose enabled keys it
   registers again. */

#include <windows.h>
#include <stdio.h>
#include <stdlib.h>
#include <wchar.h>

/* Layouts as the program declares them (sequential, Unicode, the endpoint ID as a pointer). */
typedef struct
{
    UINT nTaskID;
    UINT nRunTimeUniqueTaskID;
    UINT nModifiers;
    UINT nVirtKey;
    UINT nEnableKey;
    UINT nRegisterResult;
    WCHAR *szEPID;
} CTHOTKEY;

typedef struct
{
    DWORD dwCount;
    CTHOTKEY *pCTHotkeyArray;
} CTHOTKEYCOLLECTION;

typedef int (CALLBACK *CTHOTKEYCALLBACK)(int eEvent, CTHOTKEY *pCTHotkey, int lpClientData);

#define CTHK_CALLBACKEVENT_HKPRESSED 1
#define WM_HK_GET (WM_APP + 1)
#define WM_HK_SET (WM_APP + 2)
#define WM_HK_UNBIND (WM_APP + 3)
#define WM_HK_UNINIT (WM_APP + 4)
#define WM_HK_PRESSED (WM_APP + 5)

static CTHOTKEY *Table = NULL;
static DWORD TableCount = 0;
static HWND MsgWindow = NULL;
static HWND CallbackWindow = NULL;
static HANDLE MsgThread = NULL;
static HANDLE WindowReady = NULL;
static CTHOTKEYCALLBACK HotkeyCallback = NULL;
static int ClientData = 0;

/* An entry's hotkey ID is its table position + 1. A disabled key is not registered: S_FALSE. */
static void RegisterAll(void)
{
    for (DWORD i = 0; i < TableCount; i++)
    {
        Table[i].nRunTimeUniqueTaskID = i + 1;
        if (Table[i].nEnableKey != 1)
            Table[i].nRegisterResult = S_FALSE;
        else if (RegisterHotKey(MsgWindow, i + 1, Table[i].nModifiers, Table[i].nVirtKey))
            Table[i].nRegisterResult = S_OK;
        else
            Table[i].nRegisterResult = HRESULT_FROM_WIN32(GetLastError());
    }
}

static void UnregisterAll(void)
{
    for (DWORD i = 0; i < TableCount; i++)
    {
        if (Table[i].nRegisterResult == S_OK) UnregisterHotKey(MsgWindow, i + 1);
    }
}

/* The file the table is kept in; FALSE when there is no local application data folder. */
static BOOL GetTableFile(WCHAR *APath)
{
    DWORD Length = GetEnvironmentVariableW(L"LOCALAPPDATA", APath, MAX_PATH);
    if (Length == 0 || Length + 20 > MAX_PATH) return FALSE;
    wcscat(APath, L"\\HKDetect");
    CreateDirectoryW(APath, NULL);
    wcscat(APath, L"\\Hotkeys.txt");
    return TRUE;
}

/* One entry a line: task ID, modifiers, virtual key, enabled flag and endpoint ID ("-" for none). */
static void SaveTable(void)
{
    WCHAR Path[MAX_PATH];
    FILE *File;
    if (!GetTableFile(Path) || (File = _wfopen(Path, L"w")) == NULL) return;
    for (DWORD i = 0; i < TableCount; i++)
        fwprintf(File, L"%u %u %u %u %ls\n", Table[i].nTaskID, Table[i].nModifiers, Table[i].nVirtKey,
            Table[i].nEnableKey, Table[i].szEPID ? Table[i].szEPID : L"-");
    fclose(File);
}

/* Reads the saved table back, as SaveTable wrote it. */
static void LoadTable(void)
{
    WCHAR Path[MAX_PATH], EndpointID[256];
    CTHOTKEY Entry = { 0 };
    FILE *File;
    if (!GetTableFile(Path) || (File = _wfopen(Path, L"r")) == NULL) return;
    while (fwscanf(File, L"%u %u %u %u %255ls", &Entry.nTaskID, &Entry.nModifiers, &Entry.nVirtKey,
        &Entry.nEnableKey, EndpointID) == 5)
    {
        Table = realloc(Table, (TableCount + 2) * sizeof(CTHOTKEY));
        Entry.szEPID = wcscmp(EndpointID, L"-") == 0 ? NULL : _wcsdup(EndpointID);
        Table[TableCount++] = Entry;
    }
    fclose(File);
}

static void FreeTable(void)
{
    for (DWORD i = 0; i < TableCount; i++) free(Table[i].szEPID);
    free(Table);
    Table = NULL;
    TableCount = 0;
}

static BOOL SameEndpoint(const WCHAR *AEndpointID, const CTHOTKEY *AEntry)
{
    return AEndpointID == NULL || (AEntry->szEPID != NULL && wcscmp(AEndpointID, AEntry->szEPID) == 0);
}

/* Copies the entries of one endpoint (all when AEndpointID is NULL) into a new array. */
static HRESULT GetEntries(const WCHAR *AEndpointID, CTHOTKEYCOLLECTION *ACollection)
{
    ACollection->dwCount = 0;
    ACollection->pCTHotkeyArray = calloc(TableCount + 1, sizeof(CTHOTKEY));
    for (DWORD i = 0; i < TableCount; i++)
    {
        if (!SameEndpoint(AEndpointID, &Table[i])) continue;
        CTHOTKEY *Entry = &ACollection->pCTHotkeyArray[ACollection->dwCount++];
        *Entry = Table[i];
        Entry->szEPID = Table[i].szEPID ? _wcsdup(Table[i].szEPID) : NULL;
    }
    return S_OK;
}

/* The collection becomes the whole table; each entry gets its registration result back. */
static HRESULT SetEntries(CTHOTKEYCOLLECTION *ACollection)
{
    UnregisterAll();
    FreeTable();
    Table = calloc(ACollection->dwCount + 1, sizeof(CTHOTKEY));
    for (DWORD i = 0; i < ACollection->dwCount; i++)
    {
        Table[i] = ACollection->pCTHotkeyArray[i];
        Table[i].szEPID = Table[i].szEPID ? _wcsdup(Table[i].szEPID) : NULL;
    }
    TableCount = ACollection->dwCount;
    RegisterAll();
    SaveTable();
    for (DWORD i = 0; i < TableCount; i++)
    {
        ACollection->pCTHotkeyArray[i].nRunTimeUniqueTaskID = Table[i].nRunTimeUniqueTaskID;
        ACollection->pCTHotkeyArray[i].nRegisterResult = Table[i].nRegisterResult;
    }
    return S_OK;
}

/* Removes the endpoint's entry for the task, or all its entries when the task is 0 (a NULL
   endpoint stands for every endpoint); S_FALSE when there was none. */
static HRESULT UnbindEntries(const WCHAR *AEndpointID, UINT ATaskID)
{
    DWORD Kept = 0;
    UnregisterAll();
    for (DWORD i = 0; i < TableCount; i++)
    {
        if (SameEndpoint(AEndpointID, &Table[i]) && (ATaskID == 0 || Table[i].nTaskID == ATaskID))
            free(Table[i].szEPID);
        else
            Table[Kept++] = Table[i];
    }
    HRESULT Result = Kept < TableCount ? S_OK : S_FALSE;
    TableCount = Kept;
    RegisterAll();
    SaveTable();
    return Result;
}

static LRESULT CALLBACK HotkeyWindowProc(HWND hWnd, UINT uMsg, WPARAM wParam, LPARAM lParam)
{
    switch (uMsg)
    {
    case WM_HK_GET:
        return GetEntries((const WCHAR *)wParam, (CTHOTKEYCOLLECTION *)lParam);
    case WM_HK_SET:
        return SetEntries((CTHOTKEYCOLLECTION *)lParam);
    case WM_HK_UNBIND:
        return UnbindEntries((const WCHAR *)wParam, (UINT)lParam);
    case WM_HK_UNINIT:
        UnregisterAll();
        FreeTable();
        DestroyWindow(hWnd);
        return S_OK;
    case WM_HOTKEY:
        if (wParam >= 1 && wParam <= TableCount && HotkeyCallback != NULL)
            SendMessageW(CallbackWindow, WM_HK_PRESSED, 0, (LPARAM)&Table[wParam - 1]);
        return 0;
    case WM_DESTROY:
        PostQuitMessage(0);
        return 0;
    }
    return DefWindowProcW(hWnd, uMsg, wParam, lParam);
}

/* On the thread that called CTInitHotkey: hands a pressed entry to the callback. */
static LRESULT CALLBACK CallbackWindowProc(HWND hWnd, UINT uMsg, WPARAM wParam, LPARAM lParam)
{
    if (uMsg != WM_HK_PRESSED) return DefWindowProcW(hWnd, uMsg, wParam, lParam);
    HotkeyCallback(CTHK_CALLBACKEVENT_HKPRESSED, (CTHOTKEY *)lParam, ClientData);
    return 0;
}

static DWORD WINAPI MessageThreadProc(LPVOID AParam)
{
    WNDCLASSW WindowClass = { 0 };
    MSG Msg;
    WindowClass.lpfnWndProc = HotkeyWindowProc;
    WindowClass.hInstance = GetModuleHandleW(NULL);
    WindowClass.lpszClassName = L"HKDetectHotkeyWindow";
    RegisterClassW(&WindowClass);
    MsgWindow = CreateWindowExW(0, WindowClass.lpszClassName, L"", 0, 0, 0, 0, 0, HWND_MESSAGE, NULL, WindowClass.hInstance, NULL);
    LoadTable();
    RegisterAll();
    SetEvent(WindowReady);
    while (GetMessageW(&Msg, NULL, 0, 0) > 0)
        DispatchMessageW(&Msg);
    return 0;
}

/* Runs an operation on the message thread and returns its result. */
static int CallMessageThread(UINT AMsg, WPARAM wParam, LPARAM lParam)
{
    if (MsgWindow == NULL) return E_FAIL;
    return (int)SendMessageW(MsgWindow, AMsg, wParam, lParam);
}

__declspec(dllexport) int WINAPI CTInitHotkey(unsigned long long ddwAppFlag, CTHOTKEYCALLBACK lpfnHKCallback, int lpClientData)
{
    WNDCLASSW CallbackClass = { 0 };
    HotkeyCallback = lpfnHKCallback;
    ClientData = lpClientData;
    if (MsgWindow != NULL) return S_OK;
    CallbackClass.lpfnWndProc = CallbackWindowProc;
    CallbackClass.hInstance = GetModuleHandleW(NULL);
    CallbackClass.lpszClassName = L"HKDetectCallbackWindow";
    RegisterClassW(&CallbackClass);
    CallbackWindow = CreateWindowExW(0, CallbackClass.lpszClassName, L"", 0, 0, 0, 0, 0, HWND_MESSAGE, NULL, CallbackClass.hInstance, NULL);
    WindowReady = CreateEventW(NULL, TRUE, FALSE, NULL);
    MsgThread = CreateThread(NULL, 0, MessageThreadProc, NULL, 0, NULL);
    WaitForSingleObject(WindowReady, INFINITE);
    CloseHandle(WindowReady);
    return MsgWindow != NULL ? S_OK : E_FAIL;
}

__declspec(dllexport) int WINAPI CTGetHotkey(const WCHAR *lpwszEndpointId, CTHOTKEYCOLLECTION *pCTHotkeyCollection)
{
    return CallMessageThread(WM_HK_GET, (WPARAM)lpwszEndpointId, (LPARAM)pCTHotkeyCollection);
}

__declspec(dllexport) int WINAPI CTReleaseHKInfo(CTHOTKEYCOLLECTION *pCTHotkeyCollection)
{
    for (DWORD i = 0; i < pCTHotkeyCollection->dwCount; i++) free(pCTHotkeyCollection->pCTHotkeyArray[i].szEPID);
    free(pCTHotkeyCollection->pCTHotkeyArray);
    pCTHotkeyCollection->dwCount = 0;
    pCTHotkeyCollection->pCTHotkeyArray = NULL;
    return S_OK;
}

__declspec(dllexport) int WINAPI CTSetHotkey(CTHOTKEYCOLLECTION *pCTHotkeyCollection)
{
    return CallMessageThread(WM_HK_SET, 0, (LPARAM)pCTHotkeyCollection);
}

__declspec(dllexport) int WINAPI CTUnbindHotkey(const WCHAR *lpwszEndpointId, UINT nTaskID)
{
    return CallMessageThread(WM_HK_UNBIND, (WPARAM)lpwszEndpointId, (LPARAM)nTaskID);
}

__declspec(dllexport) int WINAPI CTUninitHotkey(void)
{
    int Result = CallMessageThread(WM_HK_UNINIT, 0, 0);
    if (MsgThread == NULL) return Result;
    WaitForSingleObject(MsgThread, INFINITE);
    CloseHandle(MsgThread);
    MsgThread = NULL;
    MsgWindow = NULL;
    DestroyWindow(CallbackWindow);
    CallbackWindow = NULL;
    return Result;
}
