/*
 * Opens a fixed web page, as a sized app window in a Chromium-based browser when one can be found,
 * or else through whatever the shell uses to open web addresses. Main reads a "/tab" switch and
 * then either resolves a browser executable or skips that lookup. The lookup tries the user's
 * https default from the registry first, then a list of install paths. Start launches the result
 * and swallows any launch failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

internal static class Launcher
{
    private const string Url = "https://site.example/tools/bazi/";
    /// <summary>
    /// The browser receives the page address and a 1200 by 840 pixel window size together in one
    /// argument string.
    /// </summary>
    private const string AppFlags = "--app=" + Url + " --window-size=1200,840";

    // Only Chromium-based browsers support the app window flags.
    private static bool IsChromium(string name)
    {
        // Null becomes empty and so matches no name; lower-casing lets a name in any letter case
        // match.
        string n = (name ?? "").ToLowerInvariant();
        return n == "msedge" || n == "chrome" || n == "brave" ||
               n == "vivaldi" || n == "chromium" || n == "thorium";
    }

    // Locate a Chromium browser: prefer the OS default if it is one
    // (a Chromium default is trusted — it is what the user opens links with),
    // otherwise fall back to a known Edge or Chrome install path.
    private static string ResolveChromium()
    {
        string def = DefaultBrowserExe();
        // Only the file name without its extension is checked, so an executable with one of the
        // listed names qualifies from any folder.
        if (def != null && IsChromium(Path.GetFileNameWithoutExtension(def)))
            return def;

        string pf   = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        string pfx  = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        string[] paths = {
            Path.Combine(pfx,   @"Microsoft\Edge\Application\msedge.exe"),
            Path.Combine(pf,    @"Microsoft\Edge\Application\msedge.exe"),
            Path.Combine(local, @"Microsoft\Edge\Application\msedge.exe"),
            Path.Combine(pf,    @"Google\Chrome\Application\chrome.exe"),
            Path.Combine(pfx,   @"Google\Chrome\Application\chrome.exe"),
            Path.Combine(local, @"Google\Chrome\Application\chrome.exe")
        };
        // Array order is the priority: the first existing file wins, and null here sends Main to
        // the plain-address path.
        foreach (string pth in paths)
            if (File.Exists(pth)) return pth;
        return null;
    }

    // Resolve the current default https browser to its executable path.
    private static string DefaultBrowserExe()
    {
        try
        {
            string assoc = null;
            using (RegistryKey uc = Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\https\UserChoice"))
                if (uc != null) assoc = uc.GetValue("ProgId") as string;
            // Without a UserChoice key or ProgId there is no recorded default, so the install-path
            // list is used instead.
            if (string.IsNullOrEmpty(assoc)) return null;

            using (RegistryKey cmd = Registry.ClassesRoot.OpenSubKey(assoc + @"\shell\open\command"))
            {
                // The empty value name reads the key's default value, which holds the command
                // template.
                string template = cmd == null ? null : cmd.GetValue("") as string;
                if (template == null) return null;
                template = template.Trim();
                if (template.StartsWith("\""))
                {
                    // For "\"C:\B\b.exe\" %1", end is 11 and Substring(1, 10) gives C:\B\b.exe;
                    // end > 1 rejects an empty "" pair.
                    int end = template.IndexOf('"', 1);
                    if (end > 1)
                    {
                        string c = template.Substring(1, end - 1);
                        if (File.Exists(c)) return c;
                    }
                    return null;
                }
                // An unquoted template is cut just after its first ".exe", so "C:\B\b.exe %1"
                // yields "C:\B\b.exe"; ext > 0 rejects a template that starts with ".exe".
                int ext = template.ToLowerInvariant().IndexOf(".exe");
                if (ext > 0)
                {
                    string c = template.Substring(0, ext + 4);
                    if (File.Exists(c)) return c;
                }
            }
        }
        catch { }
        // Any registry or file error, or a path that does not exist, ends here with null.
        return null;
    }

    private static void Start(string file, string args)
    {
        try
        {
            ProcessStartInfo psi = new ProcessStartInfo(file);
            // Shell execute lets the same call take either an executable path or a bare web
            // address, which the shell hands to its registered handler.
            psi.UseShellExecute = true;
            if (args != null) psi.Arguments = args;
            Process.Start(psi);
        }
        catch { /* nothing else to try */ }
    }

    [STAThread]
    static void Main(string[] args)
    {
        bool forceBrowser = false;
        foreach (string a in args)
            if (string.Equals(a, "/tab", StringComparison.OrdinalIgnoreCase))
                forceBrowser = true;

        // "/tab" skips the lookup, so the page opens through the shell even when a Chromium
        // browser is installed.
        string chromium = forceBrowser ? null : ResolveChromium();
        if (chromium != null) Start(chromium, AppFlags);
        else                  Start(Url, null);   // Firefox/other: plain tab
    }
}
