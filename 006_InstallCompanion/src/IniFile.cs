/*
 * Each Read or Write loads the whole file afresh through Load, finds the first header that matches
 * the section, and scans only the lines up to the next header. Write then rewrites every line with
 * File.WriteAllLines. Nothing is cached between calls, so changes made to the file between calls
 * are seen.
 */
using System;
using System.Collections.Generic;
using System.IO;

// An ini file of "[section]" headers and "key=value" lines, read and written as the Windows profile
// API does: section and key names ignore case, a missing key reads as "", and writing creates the
// file, the section or the key as needed, leaving every other line as it was.
public class IniFile
{
    private readonly string path;

    public IniFile(string iniPath)
    {
        // The full path is fixed here, so a later change of working directory does not move the
        // file.
        path = Path.GetFullPath(iniPath);
    }

    public string Read(string key, string section)
    {
        List<string> lines = Load();
        int start = FindSection(lines, section);
        if (start < 0)
            return "";
        // The first matching key in the section wins, and keys under a later duplicate header are
        // never read.
        for (int i = start + 1; i < lines.Count && !IsSection(lines[i]); i++)
        {
            string value;
            if (KeyOf(lines[i], key, out value))
                return value;
        }
        return "";
    }

    public void Write(string key, string value, string section)
    {
        List<string> lines = Load();
        int start = FindSection(lines, section);
        if (start < 0)
        {
            lines.Add("[" + section + "]");
            start = lines.Count - 1;
        }
        int end = start + 1;
        for (; end < lines.Count && !IsSection(lines[end]); end++)
        {
            string old;
            if (KeyOf(lines[end], key, out old))
            {
                // The line is rewritten as a bare key=value, so any spacing the old line had is
                // lost.
                lines[end] = key + "=" + value;
                File.WriteAllLines(path, lines);
                return;
            }
        }
        // Blank lines at the end of the section stay below the new key. For "[A]","x=1","","[B]"
        // the scan stops at 3, backs up to 2, and y=2 lands right after x=1.
        while (end > start + 1 && lines[end - 1].Trim().Length == 0)
            end--;
        lines.Insert(end, key + "=" + value);
        File.WriteAllLines(path, lines);
    }

    private List<string> Load()
    {
        return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
    }

    private static bool IsSection(string line)
    {
        string t = line.Trim();
        return t.StartsWith("[") && t.EndsWith("]");
    }

    private static int FindSection(List<string> lines, string section)
    {
        for (int i = 0; i < lines.Count; i++)
        {
            string t = lines[i].Trim();
            if (IsSection(t) && string.Equals(t.Substring(1, t.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                return i;
        }
        return -1;
    }

    private static bool KeyOf(string line, string key, out string value)
    {
        value = null;
        int eq = line.IndexOf('=');
        // Only the first '=' splits the line, so a value may itself contain '='.
        if (eq < 0 || !string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
            return false;
        value = line.Substring(eq + 1).Trim();
        return true;
    }
}
