/*
 * Each test writes a macro into its own temporary directory, runs it through Host.Run and checks
 * the exit code (0 when the macro was done, 1 when it stopped) and the lines the host printed. The
 * directory is made when the test object is built and is deleted recursively by Dispose. The
 * host's options go before the macro path and the macro's arguments after it, because Host.Run
 * stops reading options at the first argument that is not -pane or -mark.
 */
using System;
using System.IO;
using Xunit;

// The stand-in host reaches the running module through a static field: one macro at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MacroTests : IDisposable
{
	private readonly string m_dir = Directory.CreateTempSubdirectory().FullName;

	public void Dispose()
	{
		Directory.Delete(m_dir, true);
	}

	// Runs the macro text from a file in the test's directory through the stand-in host.
	private (int code, string[] lines) Run(string macro, params string[] args)
	{
		return Run([], WriteMacro(macro), args);
	}

	private (int code, string[] lines) Run(string[] options, string path, params string[] args)
	{
		var output = new StringWriter();
		var code = Host.Run([.. options, path, .. args], output);
		// The output ends with a newline, so Split leaves an empty last item, which [..^1] drops:
		// "a\nb\n" gives ["a","b",""] and then ["a","b"], and no output at all gives an empty
		// array.
		return (code, output.ToString().Split(Environment.NewLine)[..^1]);
	}

	[Fact]
	public void StartsTheMacroWithItsFullPath()
	{
		var (code, lines) = Run("PPx.Echo(PPx.ScriptName); PPx.Echo(PPx.ScriptFullName);" +
			"PPx.Echo(PPx.ModuleVersion, PPx.ScriptEngineName, PPx.ScriptEngineVersion);");
		var path = Path.Combine(m_dir, "macro.js");
		Assert.Equal(0, code);
		// ModuleEntry resolves the macro file with Path.GetFullPath before the script runs, so
		// both names are expected to be the full path.
		Assert.Equal([path, path, "3 ClearScriptV8 7.2.2"], lines);
	}

	[Fact]
	public void ReadsTheArguments()
	{
		var (code, lines) = Run(
			"for (const a of PPx.Arguments) PPx.Echo(a);" +
			"var args = PPx.Arguments;" +
			"PPx.Echo(args.Item(1), args.Item(), args.ArgumentAt(0), args.value, PPx.Argument(1));" +
			"PPx.Echo(PPx.Argument(2) === null, args.Item(-1) === null);",
			"one", "two");
		Assert.Equal(0, code);
		// The parameters are the macro file, "one" and "two", so paramcount is 3; Argument(2) asks
		// for index+1 = 3, which is not below 3, so it is null, and a negative index is null too.
		Assert.Equal(["one", "two", "two one one one two", "True True"], lines);
	}

	[Fact]
	public void ShowsMessages()
	{
		var (_, lines) = Run("PPx.Echo('a', null, 2, 'b'); PPx.Echo(); PPx.EchoAll('c', 'd'); PPx.EchoValue(4.5);");
		Assert.Equal(["a 2 b", "", "c d", "4.5"], lines);
	}

	[Fact]
	public void HandsTheResultBack()
	{
		Assert.Equal(["result: 42"], Run("PPx.result = 42;").lines);
		Assert.Equal(["result: "], Run("PPx.Result = null;").lines);
		Assert.Equal(["True"], Run("PPx.Echo(PPx.result === '');").lines);
	}

	[Theory]
	[InlineData("PPx.Quit()", 0)]
	[InlineData("PPx.Quit(1)", 0)]
	[InlineData("PPx.Quit(0)", 1)]
	[InlineData("PPx.StopWithMode(1)", 0)]
	[InlineData("PPx.StopWithMode(2)", 1)]
	[InlineData("PPx.StopNow()", 0)]
	public void EndsEarly(string quit, int expected)
	{
		// ModuleEntry hands the result to the host after it has caught the quit, so "result: r" is
		// printed however the macro ends.
		var (code, lines) = Run("PPx.result = 'r'; " + quit + "; PPx.Echo('never');");
		Assert.Equal(expected, code);
		Assert.Equal(["result: r"], lines);
	}

	[Fact]
	public void ShowsAScriptErrorAndStops()
	{
		var (code, lines) = Run("PPx.Echo('before');\nnosuch();");
		Assert.Equal(1, code);
		Assert.Equal("before", lines[0]);
		Assert.Contains("ReferenceError: nosuch is not defined", lines[1]);
		Assert.Contains("macro.js:2", lines[2]);
	}

	[Fact]
	public void ShowsAMissingMacroFileAndStops()
	{
		// File.ReadAllText throws for the missing file, and its message, which names the path, is
		// the only line shown.
		var (code, lines) = Run([], Path.Combine(m_dir, "missing.js"));
		Assert.Equal(1, code);
		Assert.Contains("missing.js", Assert.Single(lines));
	}

	[Fact]
	public void RunsAHostCommand()
	{
		var made = Path.Combine(m_dir, "made");
		// The host runs the line with /bin/sh -c, so the answer is the shell's exit code: 3 from
		// "exit 3" and 0 from "true".
		var (_, lines) = Run("PPx.Echo(PPx.Execute(\"touch '\" + PPx.Argument(0) + \"'; exit 3\"), PPx.execute('true'));", made);
		Assert.Equal(["3 0"], lines);
		Assert.True(File.Exists(made));
	}

	[Fact]
	public void ExpandsMacroText()
	{
		var (_, lines) = Run([ "-pane", m_dir ], WriteMacro(
			"PPx.Echo(PPx.Extract('%1/%%'), PPx.Extract());" +
			"PPx.Echo(PPx.extract('%Q'), PPx.Extract());"));
		// %1 becomes the pane's directory and %% becomes one %, while %Q is kept and gives code 1;
		// the call without arguments is expected to report that code.
		Assert.Equal([m_dir + "/% 0", "%Q 1"], lines);
	}

	[Fact]
	public void WalksPanesAndTabs()
	{
		var first = MakeDirectory("first");
		var second = MakeDirectory("second");
		var (_, lines) = Run(["-pane", first + "," + second, "-pane", second], WriteMacro(
			"var panes = PPx.Pane; PPx.Echo(panes.Count, panes.Item(1).Tab.Count, PPx.Pane.Tab.Count, panes.Item(1).Tab.index);" +
			"for (const p of panes) for (const t of p.Tab) PPx.Echo(p.index, t.index);"));
		// Pane 0 has the tabs first and second, so the own pane (index -1, which the host treats
		// as 0) has 2 tabs, and pane 1 has 1.
		Assert.Equal(["2 1 2 -1", "0 0", "0 1", "1 0"], lines);
	}

	[Fact]
	public void WalksEntries()
	{
		var own = MakeDirectory("own", "c", "a", "b");
		var other = MakeDirectory("other", "x", "y");
		var (_, lines) = Run(["-pane", own, "-pane", other, "-mark", "b", "-mark", "x"], WriteMacro(
			"var entry = PPx.Entry; PPx.Echo(entry.Count);" +
			"var list = function (entries) { var r = []; for (const e of entries) r.push(e.index); return r.join(','); };" +
			"PPx.Echo(list(entry), list(entry.AllMark), list(entry.AllEntry));" +
			"entry.Index = 2; entry.Reset(); entry.moveNext(); PPx.Echo(entry.Index);"));
		// The own entries sort as a,b,c, so b is at 1; across both panes the list is a,b,c,x,y, so
		// the marked b and x are at 1 and 3.
		Assert.Equal(["3", "1 1,3 0,1,2,3,4", "0"], lines);
	}

	[Fact]
	public void Waits()
	{
		var (_, lines) = Run("var t = Date.now(); PPx.Sleep(200); PPx.Echo(Date.now() - t >= 200);");
		Assert.Equal(["True"], lines);
	}

	private string WriteMacro(string macro)
	{
		var path = Path.Combine(m_dir, "macro.js");
		File.WriteAllText(path, macro);
		return path;
	}

	private string MakeDirectory(string name, params string[] files)
	{
		var path = Directory.CreateDirectory(Path.Combine(m_dir, name)).FullName;
		foreach (var file in files) File.WriteAllText(Path.Combine(path, file), "");
		return path;
	}
}
