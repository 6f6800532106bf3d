/*
 * Shows log lines in a text mesh and removes them as they age or when the text grows too long. Log
 * appends a line and queues an expiry time decayPeriod seconds ahead. Each frame, Update drops the
 * oldest line for every expired time. It then trims oldest lines while the text exceeds 3000
 * characters.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class Logger : BigPharmaBase
{
    private tk2dTextMesh _log;

    public tk2dTextMesh log
    {
        get
        {
            if (_log == null)
            {
                _log = GetComponent<tk2dTextMesh>();
            }
            return _log;
        }
    }

    // Decay properties

    private float decayPeriod = 5.0f;
    private List<float> decayTimes = new List<float>(); //Times log lines expire
    
    // Must have a \n in the text.

    private static string pattern = @"(.+?\n)";
    /// <summary>
    /// The lazy match takes the shortest text ending in a newline, so the first match is the oldest
    /// line with its newline.
    /// </summary>
    private static Regex lineRegex = new Regex(pattern);

    public void Log(string s)
    {
        log.text += s + "\n";
        decayTimes.Add(Time.time + decayPeriod);
    }

    public void DecayLog()
    {
        MatchCollection matches;
        matches = lineRegex.Matches(log.text);

        if (matches.Count > 0)
        {
            log.text = log.text.Remove(matches[0].Index, matches[0].Value.Length);
        }
    }

    void Update()
    {
        // Expiry times are added with a fixed period, so they stay in ascending order and only the
        // front needs checking.
        while (decayTimes.Count > 0 && Time.time > decayTimes[0])
        {
            DecayLog();
            decayTimes.RemoveAt(0);
        }

        while (log.text.Length > 3000)
        {
            DecayLog();
            if (decayTimes.Count > 0)
            {
                decayTimes.RemoveAt(0);
            }
        }
    }
	
}
