using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;
using msclr.interop;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

// The module's own native helpers that Module1.cs calls, and its entry, which the host calls
// with a command block whose first parameter is the macro file.
public static class Module1
{
	unsafe public static int ModuleEntry(tagPPXAPPINFOW* ppxa, tagPPXMODULEPARAM pxs)
	{
		var fullpath = Path.GetFullPath(new string(pxs.command->param));
		CopyToBuffer(fullpath, pxs.command->reserved);

		var values = new CValues();
		var code = PPXMRESULT.DONE;
		try
		{
			using (var engine = new V8ScriptEngine())
			{
				engine.AddHostObject("PPx", new ppxobjects(ppxa, &pxs, values));
				engine.Execute(new DocumentInfo(new Uri(fullpath)), File.ReadAllText(fullpath));
			}
		}
		catch (Exception e)
		{
			var message = e.GetBaseException().Message;
			if (message != "quitdone")
			{
				code = PPXMRESULT.STOP;
				if (message != "quitstop")
				{
					ShowMessage(ppxa, (e as IScriptEngineException)?.ErrorDetails ?? e.Message);
				}
			}
		}
		if (values.UseResult)
		{
			SendString(ppxa, PPXCMDID.RESULT, values.resultvalue);
		}
		return code;
	}

	unsafe public static void FreeBlock(void* block)
	{
		Marshal.FreeHGlobal((IntPtr)block);
	}

	public static void Sleep(uint ms)
	{
		Thread.Sleep(ms == uint.MaxValue ? Timeout.Infinite : (int)Math.Min(ms, int.MaxValue));
	}

	unsafe public static void __ExceptionPtrCopy(void* destination, void* source)
	{
		Buffer.MemoryCopy(source, destination, 16, 16);
	}

	unsafe public static void __ExceptionPtrDestroy(void* pointer)
	{
		new Span<byte>(pointer, 16).Clear();
	}

	// The n-th argument after the macro file, or null past the last.
	unsafe public static string GetArgumentsItem(tagPPXAPPINFOW* ppxa, tagPPXMODULEPARAM* pxs, int index)
	{
		var command = pxs->command;
		if (index < 0 || index + 1 >= command->paramcount) return null;

		var param = command->param;
		for (int i = 0; i <= index; i++)
		{
			param += new string(param).Length + 1;
		}
		return new string(param);
	}

	unsafe public static void ShowMessage(tagPPXAPPINFOW* ppxa, string text)
	{
		SendString(ppxa, PPXCMDID.MESSAGE, text);
	}

	// Writes text into a buffer of CMDLINESIZE chars, cut short where it doesn't fit, '\0'-ended.
	unsafe internal static void CopyToBuffer(string text, char* buffer)
	{
		var length = Math.Min(text.Length, tagPPXMCOMMAND.CMDLINESIZE - 1);
		text.AsSpan(0, length).CopyTo(new Span<char>(buffer, length));
		buffer[length] = '\0';
	}

	// Hands text to the host for one request; the copy lives until the context is disposed.
	unsafe internal static IntPtr SendString(tagPPXAPPINFOW* ppxa, uint cmdID, string text)
	{
		using (var context = new marshal_context())
		{
			char* str;
			context._clean_up_list.AddLast(new HGlobalUnicodeString(&str, text));
			return ppxa->Function(ppxa, cmdID, str);
		}
	}
}
