/*
 * Scrolls the texture of a LineRenderer's first material, and of a second material when there is
 * one, leftward each frame at separate speeds.
 */
using UnityEngine;

public class TKLineAnimator : MonoBehaviour {
	public float ScrollSpeed=0.5f;
	public float SecondTextureScrollSpeed=0.2f;
	
	private LineRenderer _line;
	private float _mainTextWidth;
	private float _secondaryTextWidth;

	void Start () {
		_line = GetComponent<LineRenderer>();
		if (!_line){
			TKUtil.LogError("Line Animator Requires a Line... DUH!");
		}
		_mainTextWidth = _line.material.mainTexture.width;
		if (_line.materials.Length > 1){
			_secondaryTextWidth = _line.materials[1].mainTexture.width;
		}
		
	}
	
	void Update () {
		if (ScrollSpeed!=0){
			_line.material.mainTextureOffset = new Vector2(
				_line.material.mainTextureOffset.x- Time.deltaTime*ScrollSpeed,0);
			// Snaps back to 0 once the offset reaches minus the texture's pixel width, for example
			// -256 for a 256-wide texture.
			if (_line.material.mainTextureOffset.x <= -_mainTextWidth){
				_line.material.mainTextureOffset = new Vector2(0,0);
			}
			
			
			// The second material scrolls only while ScrollSpeed is also nonzero, since this check
			// sits inside the first.
			if (_line.materials.Length > 1 && SecondTextureScrollSpeed !=0){
				_line.materials[1].mainTextureOffset = new Vector2(
					_line.materials[1].mainTextureOffset.x- Time.deltaTime*SecondTextureScrollSpeed,0);
				if (_line.materials[1].mainTextureOffset.x <= -_secondaryTextWidth){
					_line.materials[1].mainTextureOffset = new Vector2(0,0);
				}
			}

			
			
		}
	}
}
