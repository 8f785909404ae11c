/*
 * Static helpers shared by the game's components: logging gated by IS_DEBUG, with errors logged
 * regardless, a documents path and streaming-asset loading, screen-to-world picking with the main
 * camera, and normalized easing curves used by TKTween.
 */
using System;
using System.IO;
using UnityEngine;

public static class TKUtil
{
	// constants
	public static bool IS_DEBUG = false;
			
	public static bool VectorsEqual(Vector3 v1, Vector3 v2, float percentDifference )
	{
	      // Compare magnitudes of the vector difference
	      // and the allowable error
		if( ( v1 - v2 ).sqrMagnitude <= ( v1 * percentDifference ).sqrMagnitude ) {
			return true;
		}
		
		return false;
	}

	public static void Log(string message, UnityEngine.Object context = null)
	{
		if (IS_DEBUG)
		{
			if (context != null) 
			{
				UnityEngine.Debug.Log(message, context);
			}
			else 
			{
				UnityEngine.Debug.Log(message);
			}
		}
	}

	public static void LogError(string message, UnityEngine.Object context = null)
	{
		if (context != null) 
		{
			UnityEngine.Debug.LogError(message, context);
		}
		else 
		{
			UnityEngine.Debug.LogError(message);
		}
	}
	
	public static void LogWarning(string message, UnityEngine.Object context = null)
	{
		if (IS_DEBUG)
		{
			if (context != null) 
			{
				UnityEngine.Debug.LogWarning(message, context);
			}
			else 
			{
				UnityEngine.Debug.LogWarning(message);
			}
		}
	}

	public static string DocumentsPath()
	{
		var dir = Application.dataPath;

		if( !Application.isEditor ) {
			// Outside the editor the last four characters of the data path are replaced, so a path
			// ending in Data becomes one ending in Documents.
			dir = dir.Substring(0, dir.Length - 4) + "Documents";
		}

		return dir;
	}

    /// <summary>
    /// Cross platform load the streaming asset file as a string
    /// </summary>
    public static string LoadStreamingAsset( string filename )
    {
        string text = string.Empty;

        try
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, filename);

            // A path with a URL scheme cannot be read through File, so it is fetched with WWW,
            // blocking until the download is done.
            if (filePath.Contains("://"))
            {
                // we are using the web player, or android
                WWW www = new WWW(filePath);

                while (!www.isDone)
                {
                }

                text = www.text;
            }
            else
            {
                // for standalone players and the editor
                text = File.ReadAllText(filePath);
            }
        }
        catch (Exception)
        {
            text = "error";
        }

        return text;
    }
	
	public static Transform PickGameObject(Vector2 screenPos, LayerMask hitLayer)
	{
	  Ray ray = Camera.main.ScreenPointToRay(screenPos);
	  const float CAST_RADIUS = 0.5f;
	  
	  RaycastHit hitInfo;
	  // Sweeps a sphere of radius 0.5 up to 100 units along the ray, against hitLayer only; null
	  // when nothing is hit.
	  if (!Physics.SphereCast(ray, CAST_RADIUS, out hitInfo, 100, hitLayer))
			return null;

	  return hitInfo.transform;
	}
	
	public static Vector3 GetWorldPos(Vector2 screenPos)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		// Intersects the ray with the z = 0 plane: solving origin.z + d·direction.z = 0 gives d.
		float basePlaneDistance = -ray.origin.z / ray.direction.z;
		return ray.GetPoint(basePlaneDistance);
	}
	
	public static float NoEase( float t, float d )
	{
		return t / d;
	}
	
	/// <summary>
	/// t/d runs from 0 at the start to 1 at d; at half time with pow 2, EaseIn gives 0.25 and
	/// EaseOut gives 0.75.
	/// </summary>
	public static float EaseIn( float t, float d, float pow )
	{
		return Mathf.Pow( t / d, pow );
	}
	
	public static float EaseOut( float t, float d, float pow )
	{
		return 1 - Mathf.Pow( 1 - t / d, pow );
	}
};
