/*
 * Turns script lines of the form name(args) into calls on a CommandInvoker. Each line is matched
 * by a regex, and its argument text is split on commas that fall outside quotes. Each argument is
 * converted to an int, float, bool or unquoted string, and the invoker receives the command name
 * together with the argument array. ExecuteScript runs its lines in order and skips the blank
 * ones.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class ScriptParser
{
    private readonly CommandInvoker _invoker;
    /// <summary>
    /// Group 1 is the word just before the first '('. Group 2 is greedy, so the arguments end
    /// at the last ')' of the line and a ')' in quoted text stays in them; any text before the
    /// name or after that ')' is ignored.
    /// </summary>
    private readonly Regex _cmdRegex = new Regex(@"(\w+)\((.*)\)");

    public ScriptParser(CommandInvoker invoker) => _invoker = invoker;

    public void ExecuteLine(string line)
    {
        var match = _cmdRegex.Match(line);
        if (!match.Success)
        {
            // A line with no match is logged and skipped, so the lines after it still run.
            Debug.LogError($"Parse error at {line}");
            return;
        }
        string cmdName = match.Groups[1].Value;
        string argString = match.Groups[2].Value;

        // split by comma, respecting optional spaces
        var argsList = new List<object>();
        // The checks run in order, numbers in the invariant culture: "3" becomes int 3, "3.5" becomes a
        // float, and "true" becomes a bool. A quoted "5" fails all three checks and stays the
        // string 5 once its outer quotes are trimmed; then escaped quotes and \n sequences become a
        // real quote and a newline.
        foreach (var raw in SplitArgs(argString))
        {
            // automatic conversion
            if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) argsList.Add(i);
            else if (float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) argsList.Add(f);
            else if (bool.TryParse(raw, out bool b)) argsList.Add(b);
            else argsList.Add((raw.Length > 1 && raw[0] == '"' && raw[^1] == '"' ? raw[1..^1] : raw)
                .Replace("\\\"", "\"").Replace("\\n", "\n"));
        }

        _invoker.Invoke(cmdName, argsList.ToArray());
    }

    public void ExecuteScript(string[] lines)
    {
        foreach (var raw in lines)
        {
            if (string.IsNullOrWhiteSpace(raw))
                continue;
            ExecuteLine(raw);
        }
    }

    /// <summary>
    /// Splits a comma-delimited argument string into individual segments,
    /// ignoring commas inside double-quoted text and honoring escaped quotes.
    /// </summary>
    private IEnumerable<string> SplitArgs(string args)
    {
        var current = new StringBuilder();
        bool insideQuotes = false;
        // Loop through each character, watching for commas, quotes, and escape sequences
        for (int i = 0; i < args.Length; i++)
        {
            char c = args[i];

            // A quote preceded by a backslash does not toggle the quoted state. Quotes are kept in
            // the segment so the caller can trim the outer ones.
            if (c == '\"')
            {
                // check if it is escaped
                bool escaped = i > 0 && args[i - 1] == '\\';
                if (!escaped)
                {
                    insideQuotes = !insideQuotes;
                }
                current.Append(c);
            }
            else if (c == ',' && !insideQuotes)
            {
                string arg = current.ToString().Trim();
                if (arg.Length > 0)
                    yield return (arg);
                current.Clear();
            }
            else
            {
                current.Append(c);
            }
        }

        if (current.Length > 0)
            yield return current.ToString().Trim();
    }
}
