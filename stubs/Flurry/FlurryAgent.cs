// Stand-in for the Flurry analytics agent: records the session key and the events logged, and
// sends nothing anywhere.
using System.Collections.Generic;

public class FlurryAgent
{
	static FlurryAgent _instance;
	public static FlurryAgent Instance { get { return _instance ?? (_instance = new FlurryAgent()); } }

	public string SessionKey { get; private set; }
	public readonly List<string> Events = new List<string>();

	public void onStartSession(string apiKey) { SessionKey = apiKey; }
	public void logEvent(string eventId) { Events.Add(eventId); }
}
