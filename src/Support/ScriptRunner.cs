/*
 * Runs script files through a chosen shell and returns an exit code. RunScripts turns each (path,
 * shell) pair into a command line with BuildScript. When the process is already an administrator,
 * each line is started hidden through CreateProcessW and waited for in turn. Otherwise all lines
 * go into one temporary batch file that StartElevated launches through the shell, and the file is
 * deleted afterwards. Both paths block the caller until the child exits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Resources;
namespace Support;
internal static class ScriptRunner
{
    /// <summary>
    /// These are Win32 CREATE_NO_WINDOW, STARTF_USESHOWWINDOW and SW_HIDE, which together keep a
    /// console child from showing a window.
    /// </summary>
    private const uint CreateNoWindow = 0x08000000;
    private const uint StartfUseShowWindow = 1;
    private const ushort SwHide = 0;
    /// <summary>
    /// Mirrors native STARTUPINFOW field for field, so field order and widths must not change;
    /// ByteCount carries the marshaled size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct StartupInfo
    {
        public int ByteCount;
        public string? Reserved;
        public string? Desktop;
        public string? Title;
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public int CharWidth;
        public int CharHeight;
        public int FillAttribute;
        public uint Flags;
        public ushort ShowWindow;
        public ushort ReservedSize;
        public nint Reserved2;
        public nint StdInput;
        public nint StdOutput;
        public nint StdError;
    }
    private struct ProcessInformation
    {
        public nint ProcessHandle;
        public nint ThreadHandle;
        public int ProcessId;
        public int ThreadId;
    }
    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CreateProcessW(string? lpApplicationName,[MarshalAs(UnmanagedType.LPWStr)] string lpCommandLine, nint lpProcessAttributes, nint lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, nint lpEnvironment, string? lpCurrentDirectory,ref StartupInfo lpStartupInfo, out ProcessInformation lpProcessInformation);
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern uint WaitForSingleObject(nint hHandle, uint dwMilliseconds);
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GetExitCodeProcess(nint hProcess, out uint lpExitCode);
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CloseHandle(nint hObject);
    public static int RunScript(string scriptPath, string shell) =>RunScripts(new[] { (scriptPath, shell) });
    /// <summary>
    /// An empty list returns 0 without starting anything. In the administrator branch every script
    /// runs even after a failure, and only the last code is returned, e.g. codes 1 then 0 give 0.
    /// </summary>
    public static int RunScripts(IReadOnlyList<(string ScriptPath, string Shell)> scripts)
    {
        if (scripts.Count == 0) { return 0; }
        if (IsAdministrator()) { var exitCode = 0; foreach (var (scriptPath, shell) in scripts) { exitCode = RunDirect(BuildScript(scriptPath, shell)); } return exitCode; }
        var batchPath = BuildScripts(scripts);
        // finally deletes the temporary batch file whether StartElevated returns or throws.
        try { return StartElevated(batchPath); } finally { TryDeleteScript(batchPath); }
    }
    /// <summary>
    /// Shell names compare case-insensitively. One name, or either IsCmdShell name, picks a program
    /// from the system folder followed by a fixed separator and the quoted script. Any other shell
    /// runs the quoted script path itself.
    /// </summary>
    private static string BuildScript(string scriptPath, string shell)
    {
        if (string.Equals(shell, StringTable.GetString321(), StringComparison.OrdinalIgnoreCase)) { return Quote(SystemPath(StringTable.GetString334())) + StringTable.GetString335() + Quote(scriptPath); }
        if (IsCmdShell(shell)) { return Quote(SystemPath(StringTable.GetString336())) + StringTable.GetString337() + Quote(scriptPath); }
        return Quote(scriptPath);
    }
    /// <summary>
    /// The batch file starts with a fixed header line, then one line per script that embeds its
    /// escaped command line. It is written as ASCII to a fresh path from AppDataPaths.
    /// </summary>
    private static string BuildScripts(IReadOnlyList<(string ScriptPath, string Shell)> scripts) { var builder = new StringBuilder(); _ = builder.AppendLine(StringTable.GetString338()); foreach (var (scriptPath, shell) in scripts) { var script = BuildScript(scriptPath, shell);
            _ = builder.AppendLine($"{StringTable.GetString339()}{EscapeBatchArgument(script)}{StringTable.GetString340()}0{StringTable.GetString22()}1"); } var batchPath = AppDataPaths.CreateTempFilePath(); File.WriteAllText(batchPath, builder.ToString(), Encoding.ASCII); return batchPath; }
    /// <summary>
    /// A command line without a space is quoted whole, unless it is quoted already. One with a space
    /// is passed exactly as built.
    /// </summary>
    private static int RunDirect(string commandLine) { var command = commandLine.Contains(' ') || commandLine.StartsWith(StringTable.GetString344(), StringComparison.Ordinal) ? commandLine : Quote(commandLine); return Start(null, command); }
    /// <summary>
    /// Starts the system-folder program through ShellExecute with the quoted batch path in its
    /// arguments. A null Process means nothing started and becomes a Win32Exception. The wait has
    /// no timeout.
    /// </summary>
    private static int StartElevated(string scriptPath)
    {
        using var process = Process.Start(new ProcessStartInfo { FileName = SystemPath(StringTable.GetString341()), Arguments = StringTable.GetString342() + Quote(scriptPath), UseShellExecute = true, Verb = StringTable.GetString343(), WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true });
        if (process == null) { throw new Win32Exception(Marshal.GetLastWin32Error()); }
        process.WaitForExit();
        return process.ExitCode;
    }
    /// <summary>
    /// A null application name makes CreateProcessW take the program from the first token of
    /// commandLine; a failed create throws with the native error code.
    /// </summary>
    private static int Start(string? applicationName, string commandLine) {var startup = new StartupInfo { ByteCount = Marshal.SizeOf<StartupInfo>(), Flags = StartfUseShowWindow, ShowWindow = SwHide };if (!CreateProcessW(applicationName, commandLine, 0, 0, bInheritHandles: false, dwCreationFlags: CreateNoWindow, lpEnvironment: 0, null, ref startup, out var info)) { throw new Win32Exception(Marshal.GetLastWin32Error()); }
        // uint.MaxValue is INFINITE, so this blocks until the child exits. The unsigned code is
        // reinterpreted, e.g. 0xFFFFFFFF becomes -1, and both handles are closed in finally.
        try { _ = WaitForSingleObject(info.ProcessHandle, dwMilliseconds: uint.MaxValue); _ = GetExitCodeProcess(info.ProcessHandle, out var exitCode); return unchecked((int)exitCode); }
        finally { _ = CloseHandle(info.ProcessHandle); _ = CloseHandle(info.ThreadHandle); }
    }
    private static string Quote(string value) => StringTable.GetString344() + value + StringTable.GetString344();
    /// <summary>
    /// Each GetString344 delimiter is replaced by GetString345 so the command line can sit inside
    /// the batch line built by BuildScripts.
    /// </summary>
    private static string EscapeBatchArgument(string value) => value.Replace(StringTable.GetString344(), StringTable.GetString345());
    private static string SystemPath(string name) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), name);
    private static bool IsCmdShell(string shell)=> string.Equals(shell, StringTable.GetString323(), StringComparison.OrdinalIgnoreCase) || string.Equals(shell, StringTable.GetString322(), StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Errors are swallowed so a failed delete never hides StartElevated's result or exception.
    /// </summary>
    private static void TryDeleteScript(string scriptPath) { try { if (File.Exists(scriptPath)) { File.Delete(scriptPath); } } catch { } }
    public static bool IsAdministrator() { using (var identity = WindowsIdentity.GetCurrent())
        {
            return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
