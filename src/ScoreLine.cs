/*
 * Holds one score row's text meshes and tile; Init must run first to cache the object and
 * transform that Hide and Show use.
 */
using UnityEngine;

public class ScoreLine : MonoBehaviour {
	public TextMesh number;
	public TextMesh player;
	public TextMesh score;
	public Tile tile;

	[HideInInspector] public Transform trans;
	[HideInInspector] public GameObject go;
	
	public void Init() {
		go = gameObject;
		trans = transform;
	}
	
	
	public void Hide() {
		go.SetActive(false);
	}

	public void Show() {
		go.SetActive(true);
	}	
	
}
