// Stand-in for the file manager that loads the script module: it cannot run here, so this console
// program does the host's part and no more. It builds the command block from its command line,
// answers the module's requests from a window of panes and tabs on directories, and prints what
// the macro shows.
//   host [-pane DIR[,DIR...]]... [-mark NAME]... MACRO.js [ARG...]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

public class Host
{
	// The callback is static, so it reaches the running host through here.
	private static Host s_running;

	private readonly List<string[]> m_panes = new List<string[]>();
	private readonly HashSet<string> m_marks = new HashSet<string>(StringComparer.Ordinal);
	private readonly TextWriter m_output;
	private string m_result;

	private Host(TextWriter output)
	{
		m_output = output;
	}

	public static int Main(string[] args)
	{
		return Run(args, Console.Out);
	}

	// Runs the macro that args name; answers 0 when it was done, 1 when it stopped.
	unsafe public static int Run(string[] args, TextWriter output)
	{
		var host = new Host(output);
		int i = 0;
		for (; i + 1 < args.Length && (args[i] == "-pane" || args[i] == "-mark"); i += 2)
		{
			if (args[i] == "-pane")
			{
				host.m_panes.Add(args[i + 1].Split(',').Select(Path.GetFullPath).ToArray());
			}
			else
			{
				host.m_marks.Add(args[i + 1]);
			}
		}
		if (i >= args.Length)
		{
			output.WriteLine("usage: host [-pane DIR[,DIR...]]... [-mark NAME]... MACRO.js [ARG...]");
			return 1;
		}
		if (host.m_panes.Count == 0)
		{
			host.m_panes.Add(new[] { Directory.GetCurrentDirectory() });
		}

		var param = string.Concat(args.Skip(i).Select(arg => arg + "\0"));
		var command = (tagPPXMCOMMAND*)Marshal.AllocHGlobal(sizeof(tagPPXMCOMMAND));
		var paramblock = Marshal.StringToHGlobalUni(param);
		try
		{
			command->param = (char*)paramblock;
			command->paramcount = args.Length - i;
			command->reserved[0] = '\0';

			var info = new tagPPXAPPINFOW { Function = &Callback };
			var pxs = new tagPPXMODULEPARAM { command = command };
			s_running = host;
			var code = Module1.ModuleEntry(&info, pxs);
			if (host.m_result != null)
			{
				output.WriteLine("result: " + host.m_result);
			}
			return code == PPXMRESULT.DONE ? 0 : 1;
		}
		finally
		{
			s_running = null;
			Marshal.FreeHGlobal(paramblock);
			Marshal.FreeHGlobal((IntPtr)command);
		}
	}

	[UnmanagedCallersOnly]
	unsafe private static IntPtr Callback(tagPPXAPPINFOW* ppxa, uint cmdID, void* uptr)
	{
		return s_running.Request(cmdID, uptr);
	}

	unsafe private IntPtr Request(uint cmdID, void* uptr)
	{
		switch (cmdID)
		{
			case PPXCMDID.MESSAGE:
				m_output.WriteLine(new string((char*)uptr));
				return 0;
			case PPXCMDID.RESULT:
				m_result = new string((char*)uptr);
				return 0;
			case PPXCMDID.EXECUTE:
				return Execute(new string((char*)uptr));
			case PPXCMDID.EXTRACT:
				return Extract((char*)uptr);
			case PPXCMDID.PANECOUNT:
				return m_panes.Count;
			case PPXCMDID.TABCOUNT:
				var pane = *(int*)uptr == -1 ? 0 : *(int*)uptr;
				return pane >= 0 && pane < m_panes.Count ? m_panes[pane].Length : 0;
			case PPXCMDID.ENTRYCOUNT:
				return Entries(m_panes[0][0]).Length;
			case PPXCMDID.NEXTENTRY:
				return NextEntry(((int*)uptr)[0], ((int*)uptr)[1]);
			default:
				return -1;
		}
	}

	private static string[] Entries(string directory)
	{
		var names = Directory.EnumerateFileSystemEntries(directory).Select(Path.GetFileName).ToArray();
		Array.Sort(names, StringComparer.Ordinal);
		return names;
	}

	// Mode 0: marked entries of the own window; 1: marked entries of the first tab of every pane;
	// 2: every entry of those tabs. The index counts on from one pane to the next.
	private int NextEntry(int mode, int index)
	{
		var names = mode == 0 ? Entries(m_panes[0][0]) : m_panes.SelectMany(tabs => Entries(tabs[0])).ToArray();
		for (int i = index + 1; i < names.Length; i++)
		{
			if (mode == 2 || m_marks.Contains(names[i])) return i;
		}
		return -1;
	}

	private static int Execute(string line)
	{
		var start = new ProcessStartInfo("/bin/sh") { UseShellExecute = false };
		start.ArgumentList.Add("-c");
		start.ArgumentList.Add(line);
		using (var process = Process.Start(start))
		{
			process.WaitForExit();
			return process.ExitCode;
		}
	}

	// %1 becomes the own window's directory, %% a %; any other %x stays and makes the code 1.
	unsafe private IntPtr Extract(char* buffer)
	{
		var text = new string(buffer);
		var expanded = new StringBuilder();
		int code = 0;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '%' && i + 1 < text.Length && (text[i + 1] == '1' || text[i + 1] == '%'))
			{
				expanded.Append(text[++i] == '1' ? m_panes[0][0] : "%");
			}
			else
			{
				if (text[i] == '%') code = 1;
				expanded.Append(text[i]);
			}
		}
		var length = Math.Min(expanded.Length, tagPPXMCOMMAND.CMDLINESIZE - 1);
		expanded.CopyTo(0, new Span<char>(buffer, length), length);
		buffer[length] = '\0';
		return code;
	}
}
