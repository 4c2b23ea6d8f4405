/*
 * Drags a button along x between its starting local x and endX while its slide is held. The
 * position is exposed as percentage, and doneSliding is true for only the one frame after release.
 */
using UnityEngine;

public class SimpleSlider : SimpleButton
{
	public float endX;

	[System.NonSerialized]
	public bool sliding;

	[System.NonSerialized]
	public bool doneSliding;

	[System.NonSerialized]
	public float percentage;

	private Vector3 startPos;

	private bool wasTouched;

	private Vector3 touchOffset;

	public override void Awake()
	{
		base.Awake();
		startPos = trans.localPosition;
	}

	public override void Update()
	{
		base.Update();
		if (usingSlide != null)
		{
			if (!wasTouched)
			{
				wasTouched = true;
				// Stored on the first held frame, so the knob keeps its grab point instead of
				// jumping to the finger.
				touchOffset = VoInput.WorldPos(usingSlide.startPos) - trans.localPosition;
			}
			Vector3 pos = VoInput.WorldPos(usingSlide.curPos) - touchOffset;
			pos.y = startPos.y;
			pos.z = startPos.z;
			pos.x = Mathf.Clamp(pos.x, startPos.x, endX);
			trans.localPosition = pos;
			percentage = VoHelp.Delerp(startPos.x, endX, pos.x);
			sliding = true;
		}
		else
		{
			doneSliding = wasTouched;
			wasTouched = false;
		}
	}
}
