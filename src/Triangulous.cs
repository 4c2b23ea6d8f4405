/*
 * Runs a repeating flyby across the screen. The object starts hidden, and Activate shows it only
 * when the leaderboard high rank reaches 12 or the build is a debug build. Each flight picks two
 * different edges and waits 3 to 10 seconds. It then eases between the edges over 1.5 to 4 seconds
 * and queues the next flight.
 */
using UnityEngine;

public class Triangulous : MonoBehaviour {

	const float kDepth = -300.0f;
	public Transform trans;
	public TwoDeeSprite sprite;

	bool flying;
	float waitTime;

	float flyTime;
	float flyTimeTotal;
	int startWall;
	float startP;
	int endWall;
	float endP;

	void Awake () {
		gameObject.SetActive( false );
	}

	public void Activate () {
		if (flying) {
			return;
		}

		int highrank = ( Debug.isDebugBuild ? 12 : Threes.GetLeaderboard().GetHighRank() );
		bool spawn = highrank >= 12;
		gameObject.SetActive( spawn );
		if (!spawn) {
			return;
		}
		flying = true;
		StartFlight();
	}

	public void Hide () {
		flying = false;
	}

	void Update () {
		// flyTimeTotal is zero while waiting, so after Hide the object deactivates at once, or
		// only after a flight in progress lands.
		if (flyTimeTotal <= 0.0f && !flying) {
			gameObject.SetActive( false );
			return;
		}

		if (waitTime > 0.0f) {
			waitTime -= Time.deltaTime;
			if (waitTime > 0.0f) {
				return;
			}
			flyTimeTotal = Random.Range( 1.5f, 4.0f );
			flyTime = 0.0f;
		}

		flyTime += Time.deltaTime;

		float p = Mathf.Clamp01(VoHelp.Smooth(flyTime / flyTimeTotal, 1));
		trans.position = Vector3.Lerp( GetWallPoint( startWall, startP ), GetWallPoint( endWall, endP ), p );

		if (p >= 1.0f) {
			waitTime = 0.0f;
			flyTimeTotal = 0.0f;
			if (flying) {
				StartFlight();
			}
		}
	}

	void StartFlight () {
		// Integer Random.Range excludes 5, so walls are 1 to 4, and the reroll keeps the end wall
		// distinct.
		startWall = Random.Range( 1, 5 );
		startP = Random.value;

		endWall = Random.Range( 1, 5 );
		while (endWall == startWall) {
			endWall = Random.Range( 1, 5 );
		}
		endP = Random.value;

		Vector3 start = GetWallPoint( startWall, startP );
		Vector3 end = GetWallPoint( endWall, endP );

		trans.position = start;
		trans.rotation = Quaternion.AngleAxis( 90.0f + VoHelp.GetAngleDiff( (Vector2)start, (Vector2)end ), Vector3.forward );

		waitTime = Random.Range( 3.0f, 10.0f );
	}

	/// <summary>
	/// Walls 1 to 4 are right, bottom, left and top, 120 units beyond the camera edge; wall 2 with
	/// p 0.5 gives x 0, y -h/2-120.
	/// </summary>
	public Vector3 GetWallPoint (int wall, float p) {
		Vector3 position = Vector3.forward * kDepth;
		float w = GameCamera.GetWidth();
		float h = GameCamera.GetHeight();
		float o = 120.0f;
		switch (wall) {
		case 1:
			position.x = w*0.5f + o;
			position.y = Mathf.Lerp(-h*0.5f, h*0.5f, p);
			break;
		case 2:
			position.x = Mathf.Lerp(-w*0.5f, w*0.5f, p);
			position.y = -h*0.5f - o;
			break;
		case 3:
			position.x = -w*0.5f - o;
			position.y = Mathf.Lerp(-h*0.5f, h*0.5f, p);
			break;
		case 4:
			position.x = Mathf.Lerp(-w*0.5f, w*0.5f, p);
			position.y = h*0.5f + o;
			break;
		}
		return position;
	}
}
