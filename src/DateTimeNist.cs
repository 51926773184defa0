/*
 * Fetches the current time once over a blocking HTTP request, keeps it in static state, and then
 * moves it forward using Unity's real-time clock. Request clears the state, sends a GET with a
 * five-second timeout, and reads the digits that follow time=" in the reply. It treats those
 * digits as microseconds since the Unix epoch, converts them to local time and sets IsReceived.
 * Callers should call Request before reading Now, because on any failure the stored time stays
 * DateTime.MinValue and IsReceived stays false.
 */
using System;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Cache;
using System.IO;
using UnityEngine;

public class DateTimeNist
{
    /// <summary>
    /// Added to each received time; it is zero and nothing here changes it.
    /// </summary>
    private static TimeSpan addTime = new TimeSpan(0, 0, 0);

    private static DateTime nistDate = DateTime.MinValue;

    /// <summary>
    /// Real-time clock reading taken when the reply arrived; Now counts elapsed seconds from it.
    /// </summary>
    private static float rcvAppDate = 0f;
    
	private static bool isReceived = false;

    /// <summary>
    /// 
    /// Usage:
    /// DateTime dt = DateTimeNist.Request;
    /// 
    /// while (!DateTimeNist.IsReceived)
    /// {
    ///     float fadeTime = Time.realtimeSinceStartup;
    ///     do { yield return null; } while ((Time.realtimeSinceStartup - fadeTime) < 0.25f); // Wait 0.25 Seconds;
    /// }
    /// 
    /// DateTime nistDt = DateTimeNist.Now;
    /// </summary>
    public static DateTime Request
    {
        get
        {
            // Cleared first so a failed request leaves MinValue and false instead of the previous
            // result.
            nistDate = DateTime.MinValue;
			isReceived = false;
			
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://nist.time.gov/actualtime.cgi?lzbc=siqm9b");
			request.Method = "GET";
            request.Accept = "text/html, application/xhtml+xml, */*";
            request.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Trident/6.0)";
            request.ContentType = "application/x-www-form-urlencoded";
            request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);

            request.Timeout = 5000; // request timeout is 5 secs

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Read before the body is parsed, so the elapsed time in Now starts when the
                    // reply arrives.
                    rcvAppDate = Time.realtimeSinceStartup;

                    StreamReader stream = new StreamReader(response.GetResponseStream());

                    var match = Regex.Match(stream.ReadToEnd(), @"(?<=\btime="")[^""]*");
                    string time = match.Value;
                    // Dividing by 1000.0 gives milliseconds; for example "1500000" becomes 1500 ms
                    // after the epoch.
                    double milliseconds = Convert.ToInt64(time) / 1000.0;
                    DateTime dt = new DateTime(1970, 1, 1);
                    dt = dt.AddMilliseconds(milliseconds);
                    // ToLocalTime treats this unspecified-kind value as UTC.
                    nistDate = dt.ToLocalTime();
                    nistDate += addTime;
					isReceived = true;
                }
            }
            catch (WebException webEx)
            {
                if (webEx.Status == WebExceptionStatus.ProtocolError) // 404 error, or other protocol clientside errors
                {
                    var errRes = (HttpWebResponse)webEx.Response;
                    Debug.Log("errres.ResponseUri" + errRes.ResponseUri);
                    Debug.Log(errRes.StatusCode + ":" + errRes.StatusDescription);
                }
                else
                {
                    Debug.Log("errres.ResponseUri" + webEx.Message);
                }
            }
            catch (Exception ex)
            {
                // A reply without the time, or a failed read, also leaves MinValue.
                Debug.Log("errres.ResponseUri" + ex.Message);
            }

            return nistDate;
        }
    }

    public static DateTime Now
    {
        get
        {
            // With no successful Request this adds to MinValue; for example, 10 s after startup
            // gives MinValue plus 10 s.
            return nistDate.AddSeconds(Time.realtimeSinceStartup - rcvAppDate);
        }
    }
    
	public static bool IsReceived
	{
		get
		{
			return isReceived;
		}
	}
}
