/*
 * Exposes a native host's plugin interface to scripts as managed objects. CArguments, CTab, CPane
 * and CEntry each keep the host's application-info pointer plus an index, and they query the host
 * through its Function callback or Module1 helpers on every access instead of caching results.
 * ppxobjects is the root object: it hands out those views, shows messages, runs and expands
 * command lines, and writes a script result into a CValues object supplied by its creator. The
 * Quit-style methods end a script by throwing an exception whose message is either "quitdone" or
 * "quitstop". The msclr.interop types release native strings and blocks on Dispose, and
 * marshal_context disposes the disposable items on its clean-up list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;

namespace msclr.interop
{
	internal class context_node_base
	{
		public static bool _Needs_Context = true;
	}

	/// <summary>
	/// Owns one native block pointer and hands it to Module1.FreeBlock when disposed.
	/// </summary>
	internal class NativeMemoryBlock : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		private unsafe void ReleaseOnDispose()
		{
			Module1.FreeBlock(_ptr);
			GC.KeepAlive(this);
		}

		private unsafe void ReleaseOnFinalize()
		{
			Module1.FreeBlock(_ptr);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// On both paths the same native block is handed to FreeBlock; KeepAlive prevents the finalizer
		/// from running while that call is still using _ptr.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Module1.FreeBlock(_ptr);
				GC.KeepAlive(this);
				return;
			}
			ReleaseOnFinalize();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			// This runs after the block has been released, so the runtime skips any finalization
			// for this object.
			GC.SuppressFinalize(this);
		}
	}

	internal class HGlobalUnicodeString : context_node_base, IDisposable
	{
		private IntPtr _ip;

		/// <summary>
		/// Copies the managed string into global memory as null-terminated UTF-16 and writes that
		/// pointer into the caller's slot. The memory stays valid until Dispose. A null string
		/// yields IntPtr.Zero, so the caller's slot receives a null pointer.
		/// </summary>
		public unsafe HGlobalUnicodeString(char** _to_object, string _from_object)
		{
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip;
		}

		private void ReleaseOnDispose()
		{
			FreeString();
		}

		private void FreeString()
		{
			// The zero check covers the null-string case, where no memory was allocated and
			// nothing must be freed.
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches free the string, so explicit disposal and the non-disposing path have
			// the same effect.
			if (disposing)
			{
				FreeString();
				return;
			}
			FreeString();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Collects objects whose lifetime ends with the context. Dispose(true) walks the list in
	/// insertion order and disposes each entry that implements IDisposable, skipping the others.
	/// The entries stay in the list afterwards.
	/// </summary>
	internal class marshal_context : IDisposable
	{
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		public marshal_context()
		{
		}

		private void DisposeAll()
		{
			IDisposable disposable;
			foreach (object item in _clean_up_list)
			{
				disposable = item as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				DisposeAll();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		public class ContextMarker
		{
			public ContextMarker()
			{
			}
		}
	}
}

#pragma warning disable 0169
namespace std
{
	/// <summary>
	/// Opaque 16-byte value laid out to match its native counterpart, which is why it is handled
	/// only through pointers.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct exception_ptr
	{
		private long ss;

		[SpecialName]
		public static unsafe void CopyFrom(exception_ptr* destination, exception_ptr* source)
		{
			// A null destination makes the copy a no-op. The source pointer is passed on
			// unchecked.
			if (destination != null)
			{
				Module1.__ExceptionPtrCopy(destination, source);
			}
		}

		[SpecialName]
		public static unsafe void Destroy(exception_ptr* pointer)
		{
			Module1.__ExceptionPtrDestroy(pointer);
		}
	}
}

public partial class CArguments : IEnumerable
{
	/// <summary>
	/// Reads arguments straight from the host structures on every access, so nothing is copied when
	/// the collection is created.
	/// </summary>
	unsafe private tagPPXAPPINFOW* m_pxa;
	unsafe private tagPPXMODULEPARAM* m_pxs;

	private int m_index;

	private partial class CArgumentsEnum : IEnumerator
	{
		unsafe private tagPPXAPPINFOW* m_pxa;
		unsafe private tagPPXMODULEPARAM* m_pxs;
		private int m_index;

		unsafe public CArgumentsEnum(tagPPXAPPINFOW* pxa, tagPPXMODULEPARAM* pxs)
		{
			m_pxa = pxa;
			m_pxs = pxs;
			m_index = -1;
		}

		/// <summary>
		/// Probes the index after the current one, and a null item marks the end. The index
		/// advances only on success. For example, if items 0 and 1 exist and index 2 yields null,
		/// the loop visits 0 and 1 and then stops with m_index at 1. Later calls keep probing 2.
		/// </summary>
		public virtual unsafe bool MoveNext()
		{
			var next = Module1.GetArgumentsItem(m_pxa, m_pxs, m_index + 1);
			// Keeps this object, and with it the pointers it holds, reachable until the native
			// lookup has returned.
			GC.KeepAlive(this);
			if (next == null) return false;

			++m_index;
			return true;
		}

		public virtual void Reset()
		{
			m_index = -1;
		}

		public virtual unsafe object Current
		{
			get
			{
				// @"現在の要素をオブジェクトとして返します。"
				var result = Module1.GetArgumentsItem(m_pxa, m_pxs, m_index);
				GC.KeepAlive(this);
				return result;
			}
		}
	}

	unsafe public CArguments(tagPPXAPPINFOW* pxa, tagPPXMODULEPARAM* pxs)
	{
		m_pxa = pxa;
		m_pxs = pxs;

		// Starting at 0 makes Item() and value return the first argument.
		m_index = 0;
	}

	public virtual unsafe IEnumerator GetEnumerator()
	{
		// @"このコレクションの列挙子を返します。"
		return new CArguments.CArgumentsEnum(m_pxa, m_pxs);
	}

	/// <summary>
	/// Item(n), ArgumentAt(n) and ppxobjects.Argument(n) all resolve through the same lookup and
	/// give the same result.
	/// </summary>
	unsafe public string Item(int nIndex)
	{
		var result = Module1.GetArgumentsItem(m_pxa, m_pxs, nIndex);
		GC.KeepAlive(this);
		return result;
	}

	unsafe public string Item()
	{
		var result = Module1.GetArgumentsItem(m_pxa, m_pxs, m_index);
		GC.KeepAlive(this);
		return result;
	}

	unsafe public string ArgumentAt(int nIndex)
	{
		var result = Module1.GetArgumentsItem(m_pxa, m_pxs, nIndex);
		GC.KeepAlive(this);
		return result;
	}

	unsafe public string value
	{
		get
		{
			var result = Module1.GetArgumentsItem(m_pxa, m_pxs, m_index);
			GC.KeepAlive(this);
			return result;
		}
	}
}

public partial class CTab : IEnumerable
{
	unsafe private tagPPXAPPINFOW* m_pxa;

	private int m_PaneIndex;
	private int m_TabIndex;

	private partial class CTabEnum : IEnumerator
	{
		unsafe private tagPPXAPPINFOW* m_pxa;
		private int m_PaneIndex;
		private int m_TabIndex;

		/// <summary>
		/// Reset puts the tab index at -1, so the first MoveNext lands on tab 0.
		/// </summary>
		unsafe public CTabEnum(tagPPXAPPINFOW* pxa, int paneindex)
		{
			m_pxa = pxa;
			m_PaneIndex = paneindex;

			Reset();
		}

		public virtual unsafe bool MoveNext()
		{
			// The tab count is fetched from the host on each step, so changes during enumeration
			// are seen. With 3 tabs the index goes -1, 0, 1, 2. At 2 the check 3 >= 3 ends the
			// loop.
			if (m_TabIndex + 1 >= new CTab(m_pxa, m_PaneIndex).length) return false;

			++m_TabIndex;
			return true;
		}

		public virtual void Reset()
		{
			m_TabIndex = -1;
		}

		public virtual unsafe object Current
		{
			get
			{
				// @"現在の要素をオブジェクトとして返します。"
				// Before the first move the tab index is -1, so Current yields null rather than a
				// tab object.
				if (m_TabIndex < 0) return null;

				return new CTab(m_pxa, m_PaneIndex, m_TabIndex);
			}
		}
	}

	unsafe public CTab(tagPPXAPPINFOW* pxa, int paneindex, int tabindex)
	{
		m_pxa = pxa;
		m_PaneIndex = paneindex;
		m_TabIndex = tabindex;
	}

	unsafe public CTab(tagPPXAPPINFOW* pxa, int paneindex)
	{
		m_pxa = pxa;
		m_PaneIndex = paneindex;
		m_TabIndex = -1;  // すべてのタブ指定
	}

	public virtual unsafe IEnumerator GetEnumerator()
	{
		// @"このコレクションの列挙子を返します。"
		return new CTabEnum(m_pxa, m_PaneIndex);
	}

	unsafe public int length
	{
		get
		{
			// The pane index is copied to a local because the host call takes its address, and a
			// field of a movable object cannot be addressed without pinning.
			int paneindex = m_PaneIndex;
			var result = (int)m_pxa->Function(m_pxa, PPXCMDID.TABCOUNT, &paneindex);
			GC.KeepAlive(this);
			return result;
		}
	}

	public int Count { get { return this.length; } }

	public int index
	{
		get { return m_TabIndex; }
		set
		{
			m_TabIndex = value;
		}
	}

	public int Index
	{
		get { return this.index; }
		set { this.index = value; }
	}

	/// <summary>
	/// The constructor sets the tab index to -1, so the requested index is assigned afterwards. The
	/// new view shares the pane and host pointer.
	/// </summary>
	unsafe public CTab Item(int index)
	{
		var result = new CTab(m_pxa, m_PaneIndex);
		result.m_TabIndex = index;
		return result;
	}

	unsafe public CTab Item()
	{
		var result = new CTab(m_pxa, m_PaneIndex);
		result.m_TabIndex = m_TabIndex;
		return result;
	}

	unsafe public CTab TabAt(int index)
	{
		var result = new CTab(m_pxa, m_PaneIndex);
		result.m_TabIndex = index;
		return result;
	}

	public int TotalPPcCount { get { return 0; } }

	/// <summary>
	/// Advances without a bounds check. Callers compare the index against length themselves.
	/// </summary>
	public void moveNext()
	{
		++m_TabIndex;
	}
}

public partial class CPane : IEnumerable
{
	unsafe private tagPPXAPPINFOW* m_pxa;

	private int m_PaneIndex;

	private partial class CPaneEnum : IEnumerator
	{
		unsafe private tagPPXAPPINFOW* m_pxa;
		private int m_PaneIndex;

		unsafe public CPaneEnum(tagPPXAPPINFOW* pxa)
		{
			m_pxa = pxa;

			Reset();
		}

		public virtual unsafe bool MoveNext()
		{
			// A temporary CPane is built only to read the pane count. PANECOUNT takes no
			// parameter, so the index given to it does not matter. With 2 panes the index goes -1,
			// 0, 1, and then 2 >= 2 stops.
			if (m_PaneIndex + 1 >= new CPane(m_pxa, m_PaneIndex).length) return false;

			++m_PaneIndex;
			return true;
		}

		public virtual void Reset()
		{
			m_PaneIndex = -1;
		}

		public virtual unsafe object Current
		{
			get
			{
				// @"現在の要素をオブジェクトとして返します。"
				// A pane index below zero means no pane is selected yet, so null is returned
				// instead of a pane object.
				if (m_PaneIndex < 0) return null;

				return new CPane(m_pxa, m_PaneIndex);
			}
		}
	}

	unsafe public CPane(tagPPXAPPINFOW* pxa, int paneindex)
	{
		m_pxa = pxa;
		m_PaneIndex = paneindex;
	}

	public virtual unsafe IEnumerator GetEnumerator()
	{
		// @"このコレクションの列挙子を返します。"
		return new CPaneEnum(m_pxa);
	}

	unsafe public int length
	{
		get
		{
			// The pane count query needs no extra input, so a null parameter is passed.
			var result = (int)m_pxa->Function(m_pxa, PPXCMDID.PANECOUNT, null);
			GC.KeepAlive(this);
			return result;
		}
	}

	public int Count { get { return this.length; } }

	public int index
	{
		get { return m_PaneIndex; }
		set { m_PaneIndex = value; }
	}

	public int Index
	{
		get { return this.index; }
		set { this.index = value; }
	}

	unsafe public CPane Item(int index)
	{
		return new CPane(m_pxa, index);
	}

	unsafe public CPane Item()
	{
		return new CPane(m_pxa, m_PaneIndex);
	}

	unsafe public CPane PaneAt(int index)
	{
		return new CPane(m_pxa, index);
	}

	unsafe public CTab Tab
	{
		get {
			var result = new CTab(m_pxa, m_PaneIndex);
			// -1 means every tab of the pane.
			result.index = -1;
			return result;
		}
	}

	unsafe public CTab CurrentTab
	{
		get
		{
			var result = new CTab(m_pxa, m_PaneIndex);
			result.index = index;
			return result;
		}
	}

	public void moveNext()
	{
		++m_PaneIndex;
	}
}

public partial class CEntry : IEnumerable
{
	/// <summary>
	/// Wraps a boxed value and returns it unchanged through datetime.
	/// </summary>
	public class CGetDateTime
	{
		private ValueType m_value;

		public CGetDateTime(ValueType value)
		{
			m_value = value;
		}

		public ValueType datetime
		{
			get { return m_value; }
		}
	}

	unsafe private tagPPXAPPINFOW* m_pxa;

	private int m_index;
	private int m_enum;
	/// <summary>
	/// Selects what enumeration walks: 0 for the own pane, 1 for all marks, 2 for all entries. It
	/// is copied into the enumerator when GetEnumerator is called, so later changes do not affect
	/// an enumerator that already exists.
	/// </summary>
	public int EnumMode = 0;

	private partial class CEntryEnum : IEnumerator
	{
		unsafe private tagPPXAPPINFOW* m_pxa;
		private int m_index;
		private int m_mode;	// 0=自ペイン,1=全マーク,2=全エントリ

		unsafe public CEntryEnum(tagPPXAPPINFOW* pxa, int mode)
		{
			m_pxa = pxa;
			m_mode = mode;

			Reset();
		}

		public virtual unsafe bool MoveNext()
		{
			// The host receives the mode and the current index in a two-int stack buffer and
			// returns the next index, or -1 at the end. Starting from -1 asks the host for the
			// first entry.
			int* param = stackalloc int[2];
			param[0] = m_mode;
			param[1] = m_index;
			m_index = (int)m_pxa->Function(m_pxa, PPXCMDID.NEXTENTRY, param);
			GC.KeepAlive(this);
			return m_index != -1;
		}

		public virtual void Reset()
		{
			m_index = -1;
		}

		public virtual unsafe object Current
		{
			get
			{
				// @"現在の要素をオブジェクトとして返します。"
				// -1 is the empty case, for example when nothing is marked, and yields null.
				if (m_index == -1) return null;	// マークが無い場合

				return new CEntry(m_pxa, m_index);
			}
		}
	}

	unsafe public CEntry(tagPPXAPPINFOW* pxa, int index)
	{
		m_pxa = pxa;
		m_index = index;
	}

	public virtual unsafe IEnumerator GetEnumerator()
	{
		// @"このコレクションの列挙子を返します。"
		return new CEntryEnum(m_pxa, this.EnumMode);
	}

	/// <summary>
	/// Returns a copy with mode 1 and the same index. The original object's EnumMode stays
	/// unchanged.
	/// </summary>
	unsafe public CEntry AllMark
	{
		get {
			//@"全ペインのマークエントリを得るためのオブジェクト引き渡し"
			var result = new CEntry(m_pxa, m_index);
			result.EnumMode = 1;
			return result;
		}
	}

	unsafe public CEntry AllEntry
	{
		get {
			//@"全ペインのすべてのエントリを得るためのオブジェクト引き渡し"
			var result = new CEntry(m_pxa, m_index);
			result.EnumMode = 2;
			return result;
		}
	}

	unsafe public int length
	{
		get
		{
			var result = (int)m_pxa->Function(m_pxa, PPXCMDID.ENTRYCOUNT, null);
			GC.KeepAlive(this);
			return result;
		}
	}

	public int Count { get { return this.length; } }

	public int index
	{
		get { return m_index; }
		set { m_index = value; }
	}

	public int Index
	{
		get { return this.index; }
		set { this.index = value; }
	}

	unsafe public CEntry Item(int nIndex)
	{
		return new CEntry(m_pxa, nIndex);
	}

	unsafe public CEntry EntryAt(int nIndex)
	{
		return new CEntry(m_pxa, nIndex);
	}

	/// <summary>
	/// Sets the index back to -1, the same starting point the enumerator uses.
	/// </summary>
	public void Reset()
	{
		m_index = -1;
		m_enum = 0;
	}

	public void moveNext()
	{
		++m_index;
	}
}

public class CValues
{
	/// <summary>
	/// Records whether a result was ever assigned. Until then the result getter returns an empty
	/// string.
	/// </summary>
	public bool UseResult;
	public string resultvalue;

	public CValues()
	{
		this.UseResult = false;
	}

	public string result
	{
		get { return UseResult ? resultvalue : ""; }
		// Assigning sets the flag even when the value is null, and the getter then returns null
		// rather than "".
		set { this.UseResult = true; resultvalue = value; }
	}
}

public partial class ppxobjects
{
	unsafe private tagPPXAPPINFOW* m_pxa;
	unsafe private tagPPXMODULEPARAM* m_pxs;
	/// <summary>
	/// This CValues instance is shared with whoever created this object, so results written here
	/// can be read by that creator after the script runs.
	/// </summary>
	private CValues m_value;
	/// <summary>
	/// Holds the status from the most recent Extract(string) call. It stays 0 until the first call.
	/// </summary>
	private uint m_extract_result;

	unsafe public ppxobjects(tagPPXAPPINFOW* pxa, tagPPXMODULEPARAM* pxs, CValues value)
	{
		m_pxa = pxa;
		m_pxs = pxs;
		m_value = value;

		m_extract_result = 0;
	}

	unsafe public CArguments Arguments
	{
		get { return new CArguments(m_pxa, m_pxs); }
	}

	unsafe public string Argument(int nIndex)
	{
		var result = Module1.GetArgumentsItem(m_pxa, m_pxs, nIndex);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Entry and Pane views start at index -1, the same position their enumerators start from.
	/// </summary>
	unsafe public CEntry Entry { get { return new CEntry(m_pxa, -1); } }
	unsafe public CEntry entry { get { return new CEntry(m_pxa, -1); } }

	unsafe public CPane Pane { get { return new CPane(m_pxa, -1); } }
	unsafe public CPane RootPaneCopy { get { return new CPane(m_pxa, -1); } }

	/// <summary>
	/// Looks up a COM ProgID and creates an instance of it. The second parameter is ignored. An
	/// unknown ProgID gives a null type, and CreateInstance then throws ArgumentNullException.
	/// </summary>
	public object CreateObject(string objectname, string __unnamed001)
	{
		return Activator.CreateInstance(Type.GetTypeFromProgID(objectname));
	}
	public object CreateObject(string objectname)
	{
		return Activator.CreateInstance(Type.GetTypeFromProgID(objectname));
	}

	// Echoはボタンから関数のみを実行した時に複数列指定でエラーとなるので、配列で受けて中で展開する
	unsafe public void Echo(params object[] args)
	{
		var result = new StringBuilder();
		{
			bool separate = false;
			int i = 0;
			if (i < args.Length)
			{
				do
				{
					var obj = args[i];
					if (obj != null)
					{
						if (separate)
						{
							result.Append(" ");
						}
						else
						{
							separate = true;
						}
						result.Append(obj);
					}
					i++;
				}
				while (i < args.Length);
			}
		}

		Module1.ShowMessage(m_pxa, result.ToString());
		GC.KeepAlive(this);
	}

	/// <summary>
	/// A null value is shown as an empty message, and any other value through its ToString.
	/// </summary>
	unsafe public void Echo(object value)
	{
		string s;
		if (value != null)
		{
			s = value.ToString();
		}
		else
		{
			s = "";
		}
		Module1.ShowMessage(m_pxa, s);
		GC.KeepAlive(this);
	}

	unsafe public void Echo(string str)
	{
		string text;
		if (str != null)
		{
			text = str;
		}
		else
		{
			text = "";
		}
		Module1.ShowMessage(m_pxa, text);
		GC.KeepAlive(this);
	}

	public void EchoAll(params object[] args)
	{
		// The array is passed as the params array itself, so its elements are joined rather than
		// echoed as one object.
		Echo(args);
	}

	unsafe public void EchoValue(object value)
	{
		string s;
		if (value != null)
		{
			s = value.ToString();
		}
		else
		{
			s = "";
		}
		Module1.ShowMessage(m_pxa, s);
		GC.KeepAlive(this);
	}

	public void Sleep(int n)
	{
		Module1.Sleep((uint)n);
		GC.KeepAlive(this);
	}

	public void Quit(int mode)
	{
		string text;
		// Any mode other than 1 produces "quitstop". The exception message is the only thing that
		// tells the two outcomes apart.
		if (mode == 1)
		{
			text = "quitdone";
		}
		else
		{
			text = "quitstop";
		}
		throw new Exception(text);
	}

	public void Quit()
	{
		throw new Exception("quitdone");
	}

	public void StopWithMode(int mode)
	{
		string text;
		if (mode == 1)
		{
			text = "quitdone";
		}
		else
		{
			text = "quitstop";
		}
		throw new Exception(text);
	}

	public void StopNow()
	{
		throw new Exception("quitdone");
	}

	unsafe public string ScriptName
	{
		get
		{
			// The entry writes the macro's full path at the start of the command's reserved area.
			var result = new string(m_pxs->command->reserved); // マクロファイル名(フルパス)は予約格納領域 s.hdr.reserved の先頭から
			GC.KeepAlive(this);
			return result;
		}
	}

	unsafe public string ScriptFullName
	{
		get
		{
			var result = new string(m_pxs->command->reserved); // マクロファイル名(フルパス)は予約格納領域 s.hdr.reserved の先頭から
			GC.KeepAlive(this);
			return result;
		}
	}
	public int ModuleVersion { get { return 3; } }

	// JavaScript側のPPx.ScriptEngineName/ScriptEngineVersionを模倣
	public string ScriptEngineName
	{
		get { return "ClearScriptV8"; }
	}

	public string ScriptEngineVersion
	{
		get { return "7.2.2"; }
	}

	public object result
	{
		get
		{
			return this.m_value.result;
		}
		set
		{
			// A null value is stored as an empty string and still marks the result as set. A
			// non-null value is stored through ToString, so setting 5 makes result read "5".
			if (value == null)
			{
				this.m_value.resultvalue = "";
				this.m_value.UseResult = true;
				return;
			}

			this.m_value.resultvalue = value.ToString();
			this.m_value.UseResult = true;
		}
	}

	public object Result
	{
		get { return this.result; }
		set { this.result = value; }
	}

	public int StayMode
	{
		get { return 0; }
		set { return; }
	}

	unsafe public int Execute(string str)
	{
		// Sends the command text to the host, and the host's return value is cast to int.
		var result = (int)Module1.SendString(m_pxa, PPXCMDID.EXECUTE, str);
		GC.KeepAlive(this);
		return result;
	}

	public int execute(string str)
	{
		return this.Execute(str);
	}

	unsafe public string Extract(string str)
	{
		// The buffer is sized to the host's command-line limit. The input is copied into it, the
		// host expands it in place, and the result is read up to the first null character. The
		// host's status is kept for the parameterless Extract().
		char* buffer = stackalloc char[tagPPXMCOMMAND.CMDLINESIZE];
		Module1.CopyToBuffer(str, buffer);
		m_extract_result = (uint)m_pxa->Function(m_pxa, PPXCMDID.EXTRACT, buffer);
		GC.KeepAlive(this);
		return new string(buffer);
	}

	public int Extract()
	{
		// Reports the status of the last Extract(string) call, so it is meaningful only after one
		// has run.
		return (int)m_extract_result;
	}

	public string extract(string str)
	{
		return this.Extract(str);
	}

	public string WindowIDName
	{
		set { return; }
	}
}
