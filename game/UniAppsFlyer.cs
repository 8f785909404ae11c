using System.Runtime.InteropServices;

public class UniAppsFlyer
{
	private static UniAppsFlyer _instance;
	
	public static UniAppsFlyer Instance
	{
		get {
			if( _instance == null ) {
				_instance = new UniAppsFlyer();
			}
			return _instance;
		}
    }
	
	#if UNITY_IPHONE && !UNITY_EDITOR
	[DllImport( "__Internal" )]
	private static extern void _AppsFlyerLogEvent( string eventName, string eventValue );
	#else
	private void _AppsFlyerLogEvent( string eventName, string eventValue )
	{ // do nothing.
	}
	#endif
	
	public void LogEvent( string eventName, string eventValue )
	{
		_AppsFlyerLogEvent( eventName, eventValue );
	}
}
