/*
 * Crossfades three audio sources at half of volume: the start clip fades into the mid clip over
 * its last 0.25 s, and the mid clip loops until stop is set. Once stop is set, mid stops looping
 * and fades into the end clip, and the static complete is set when end reaches its last 0.5 s or
 * when nothing plays.
 */
using UnityEngine;

public class Choir : MonoBehaviour
{
	public AudioSource startSource;
	public AudioSource midSource;
	public AudioSource endSource;
	
	public float volume;
	public bool stop;
	
	private float atVolume;
	public static bool complete = false;
	
	private bool IsPlaying()
	{
		return startSource.isPlaying || midSource.isPlaying || endSource.isPlaying;
	}
	
	void Update()
	{
		atVolume = volume * 0.5f;
		
		if (!IsPlaying() && stop)
		{
			complete = true;
			return;
		}
		
		if (!IsPlaying() && !stop)
		{
			if (volume < 0.1f)
			{
				return;
			}
			
			// Playback resumes 0.1 s into the start clip, and it never restarts while volume is
			// below 0.1.
			startSource.time = 0.1f;
			startSource.volume = atVolume;
			startSource.Play();
		}
		
		if (startSource.isPlaying)
		{
			float fade = 0.25f;
			float start = startSource.clip.length - fade;
		
			if (startSource.time >= start)
			{
				if (!midSource.isPlaying)
				{
					midSource.Play();
				}
				
				// For a 4 s clip the fade starts at 3.75 s; at 3.875 s, p is 0.5 and both clips
				// play at half of atVolume.
				float p = Mathf.Clamp01((startSource.time - start) / fade);
				startSource.volume = atVolume * (1f - p);
				midSource.volume = atVolume * p;
			}
			else
			{
				startSource.volume = atVolume;
				midSource.volume = 0f;
			}
		}
		else if (midSource.isPlaying)
		{
			if (!stop)
			{
				midSource.loop = true;
				midSource.volume = atVolume;
				
				if (atVolume <= 0.05f)
				{
					atVolume = 0f;
					midSource.Stop();
				}
			}
			else
			{
				midSource.loop = false;
				
				float fade = 0.25f;
				float start = midSource.clip.length - fade;
			
				if (midSource.time >= start)
				{
					if (!endSource.isPlaying)
					{
						endSource.Play();
					}
					
					float p = Mathf.Clamp01((midSource.time - start) / fade);
					midSource.volume = atVolume * (1f - p);
					endSource.volume = atVolume * p;
				}
				else
				{
					midSource.volume = atVolume;
					endSource.volume = 0f;
				}
			}
		}
		else if (endSource.isPlaying)
		{
			if (stop)
			{
				float fade = 0.5f;
				float start = endSource.clip.length - fade;
				
				if (endSource.time >= start)
				{
					complete = true;
				}
			}
		}
	}
}
