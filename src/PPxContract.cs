using System;
using System.Runtime.InteropServices;

// The contract between the module and the host that loads it: what the host hands in, and the
// requests the module makes of it through tagPPXAPPINFOW.Function. All strings are UTF-16 and
// '\0'-ended.

[StructLayout(LayoutKind.Sequential)]
public unsafe struct tagPPXAPPINFOW
{
	// Every request goes through here: uptr and the answer depend on cmdID (see PPXCMDID).
	public delegate* unmanaged<tagPPXAPPINFOW*, uint, void*, IntPtr> Function;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct tagPPXMODULEPARAM
{
	public tagPPXMCOMMAND* command;
}

[StructLayout(LayoutKind.Explicit)]
public unsafe struct tagPPXMCOMMAND
{
	// Chars in the reserved area and in the buffer of the extract request, '\0' included.
	public const int CMDLINESIZE = 4096;

	// The parameters one after another, each ended by '\0': the macro file, then its arguments.
	[FieldOffset(0)] public char* param;
	[FieldOffset(8)] public long paramcount;
	// The module's entry writes the macro file's full path here before the script runs.
	[FieldOffset(16)] public fixed char reserved[CMDLINESIZE];
}

public static class PPXCMDID
{
	public const uint MESSAGE = 1;      // uptr = text; the host shows it
	public const uint RESULT = 2;       // uptr = text; the macro's result
	public const uint EXECUTE = 3;      // uptr = command line; answers its error code
	public const uint EXTRACT = 4;      // uptr = char[CMDLINESIZE], expanded in place; answers 0 when all went well
	public const uint PANECOUNT = 5;    // answers the number of panes
	public const uint TABCOUNT = 6;     // uptr = int* pane index, -1 for the own pane; answers its tabs
	public const uint ENTRYCOUNT = 7;   // answers the own window's entries
	public const uint NEXTENTRY = 8;    // uptr = int* {mode, index}; answers the next index or -1
}

public static class PPXMRESULT
{
	public const int STOP = 0;
	public const int DONE = 1;
}
