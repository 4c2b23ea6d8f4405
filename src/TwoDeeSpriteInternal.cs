/*
 * Draws one sprite as a four-vertex quad whose size and UVs come from an atlas texture entry
 * looked up through TwoDeeManager. Setters such as SetTexture, SetAtlas and Commit only raise
 * dirty flags. LateUpdate then recomputes parent scale and offset, rebuilds the quad through
 * BuildMeshData and UpdateMesh, and commits the children so they follow. Atlas and texture are
 * held as enum indices, which the editor mirrors into name strings and restores by name.
 * SetPalette swaps to the atlas named by the original atlas name plus a palette suffix.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class TwoDeeSpriteInternal : MonoBehaviour
{
	public class MeshData
	{
		public int[] tris;

		public Vector2[] uv;

		public Vector3[] vertices;

		public Color32[] colors;

		/// <summary>
		/// The copy refers to the same four arrays, so writing into its elements changes the saved
		/// data as well.
		/// </summary>
		public MeshData Copy()
		{
			return new MeshData
			{
				vertices = vertices,
				uv = uv,
				colors = colors,
				tris = tris
			};
		}
	}

	public TwoDeeAlign alignX = TwoDeeAlign.CENTER;

	public TwoDeeAlign alignY = TwoDeeAlign.CENTER;

	public float scaleX = 1f;

	public float scaleY = 1f;

	public Color color = Color.white;

	public TwoDeeSprite[] children = new TwoDeeSprite[0];

	public Transform trans;

	protected Renderer m_rend;

	private MeshFilter m_meshF;

	private Mesh m_meshA;

	private TwoDeeSprite m_parent;

	private Vector2 m_parentScale;

	private Vector2 m_parentOffset;

	[SerializeField]
	private bool m_dirty = true;

	private bool m_dirtyLight;

	/// <summary>
	/// Set by HandleParents on frames when it recomputes, which makes children recompute in their
	/// own HandleParents.
	/// </summary>
	[NonSerialized]
	public bool isDirtyParent = true;

	[SerializeField]
	private int m_atlas;

	[SerializeField]
	private int m_texture;

	[SerializeField]
	private int m_material;

	public string m_singleImage;

	public bool m_singleImageValid;

	private string palette = string.Empty;

	public string originalAtlasName = string.Empty;

	/// <summary>
	/// Names written by SaveStringValues and read back into the indices by LoadStringValues in the
	/// editor.
	/// </summary>
	public string m_saveAtlas;

	public string m_saveTexture;

	private Material m_saveMaterial;

	private bool m_visible = true;

	private float m_oldScaleX;

	private float m_oldScaleY;

	private MeshData m_savedMeshData;

	public bool isPrefab;

	private bool usePalette;

	private bool alreadyBuilt;

	public void Commit()
	{
		m_dirty = true;
	}

	public void CommitLight()
	{
		m_dirtyLight = true;
	}

	public virtual void OnEnable()
	{
		if (Application.isPlaying)
		{
			Awake();
		}
	}

	public void Awake()
	{
		AwakePlus();
	}

	public void AwakePlus(bool forced = false)
	{
		if (!Application.isPlaying && !forced)
		{
			return;
		}
		if (trans == null)
		{
			trans = transform;
		}
		if (m_rend == null)
		{
			m_rend = GetComponent<Renderer>();
		}
		if (m_meshF == null)
		{
			m_meshF = GetComponent(typeof(MeshFilter)) as MeshFilter;
		}
		if (!Application.isPlaying)
		{
			LoadStringValues();
		}
		else if (alreadyBuilt)
		{
			return;
		}
		// An empty name or atlas index 0 takes the current atlas as the original; an unknown name
		// gives -1 and is kept.
		if (string.IsNullOrEmpty(originalAtlasName) || GetAtlasIndex(originalAtlasName) == 0)
		{
			SaveStringValues();
			originalAtlasName = m_saveAtlas;
		}
		TwoDeeManager.ReportDefaultTexture(m_atlas, m_rend.sharedMaterial);
		TwoDeeManager.RegisterSprite(this);
		// Order matters: BuildMeshData reads the parent scale and offset that HandleParents sets,
		// and UpdateMesh writes into the mesh that CreateMesh made.
		CreateMesh(true);
		HandleParents(true);
		BuildMeshData();
		UpdateMesh();
		m_rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		m_rend.receiveShadows = false;
		m_dirty = true;
		isPrefab = false;
		if (!Application.isPlaying)
		{
			SaveStringValues();
		}
		alreadyBuilt = true;
	}

	private void OnDestroy()
	{
		TwoDeeManager.UnregisterSprite(this);
	}

	public virtual void Update()
	{
		// Restores the material last chosen by UpdateMesh if anything else has replaced it on the
		// renderer.
		if (m_rend.sharedMaterial != m_saveMaterial)
		{
			m_rend.sharedMaterial = m_saveMaterial;
		}
		TwoDeeManager.Update();
	}

	public void LateUpdate()
	{
		// Hidden sprites skip all work in play mode; the visible setter has already collapsed
		// their quad.
		if (!m_visible && Application.isPlaying)
		{
			return;
		}
		TwoDeeManager.LateUpdate();
		if (m_oldScaleX != scaleX || m_oldScaleY != scaleY)
		{
			m_dirtyLight = true;
			m_oldScaleX = scaleX;
			m_oldScaleY = scaleY;
		}
		bool dirty = m_dirty || m_dirtyLight || TwoDeeManager.globalDirty;
		HandleParents(dirty);
		if (dirty)
		{
			if (!Application.isPlaying)
			{
				LoadStringValues();
			}
			// True only when the light flag alone is set; the GetMeshData shown here rebuilds the
			// quad either way.
			UpdateMesh(m_dirtyLight && !m_dirty);
			UpdateChildren(trans);
		}
		m_dirty = false;
		m_dirtyLight = false;
		trans.hasChanged = false;
	}

	private void OnDrawGizmos()
	{
		TwoDeeManager.OnDrawGizmos();
	}

	[ContextMenu("Rebuild Mesh")]
	public void CreateMesh(bool fresh = false)
	{
		if (m_meshF == null)
		{
			Awake();
		}
		// With fresh set, the filter's current mesh is left alone; otherwise it is destroyed, and
		// any earlier quad is destroyed before a new one is made.
		if (!fresh && m_meshF.sharedMesh)
		{
			UnityEngine.Object.DestroyImmediate(m_meshF.sharedMesh);
		}
		if (m_meshA)
		{
			UnityEngine.Object.DestroyImmediate(m_meshA);
		}
		m_meshA = new Mesh();
		// Placeholder unit quad whose UVs stay zero until UpdateMesh fills them. Vertices run
		// bottom-right, bottom-left, top-left, top-right, and triangles 0,1,3 and 1,2,3 cover it.
		Vector3[] vertices = new Vector3[4]
		{
			VoHelp.Vec3(1f, -1f, 0f),
			VoHelp.Vec3(-1f, -1f, 0f),
			VoHelp.Vec3(-1f, 1f, 0f),
			VoHelp.Vec3(1f, 1f, 0f)
		};
		int[] triangles = new int[6] { 0, 1, 3, 1, 2, 3 };
		Vector3[] normals = new Vector3[4]
		{
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward
		};
		Vector2[] uv = new Vector2[4]
		{
			Vector2.zero,
			Vector2.zero,
			Vector2.zero,
			Vector2.zero
		};
		Color32[] colors = new Color32[4]
		{
			color,
			color,
			color,
			color
		};
		m_meshA.MarkDynamic();
		m_meshA.vertices = vertices;
		m_meshA.uv = uv;
		m_meshA.triangles = triangles;
		m_meshA.normals = normals;
		m_meshA.colors32 = colors;
		m_meshA.RecalculateBounds();
		m_meshF.sharedMesh = GetMesh();
	}

	private Mesh GetMesh()
	{
		return m_meshA;
	}

	public void HandleParents(bool dirty)
	{
		isDirtyParent = false;
		if (m_parent)
		{
			if (dirty || m_parent.isDirtyParent)
			{
				// Scale builds up down the chain: a parent at scale 0.5 under a grandparent at 0.5
				// with no parent of its own gives the child a parentScale of 0.25.
				m_parentScale[0] = m_parent.parentScale[0] * m_parent.scale[0];
				m_parentScale[1] = m_parent.parentScale[1] * m_parent.scale[1];
				Vector2 toParent = m_parent.trans.position - trans.position;
				Vector2 rotated = Vector2.zero;
				// Rotates the vector to the parent by minus this sprite's z angle, bringing it
				// into the sprite's local frame.
				float angle = trans.rotation.eulerAngles.z * Mathf.Deg2Rad;
				rotated.x = Mathf.Cos(angle) * toParent.x + Mathf.Sin(angle) * toParent.y;
				rotated.y = -Mathf.Sin(angle) * toParent.x + Mathf.Cos(angle) * toParent.y;
				Vector2 scaled = rotated;
				scaled[0] *= m_parentScale[0];
				scaled[1] *= m_parentScale[1];
				// The offset is the rotated vector times one minus parentScale, so the quad
				// shrinks toward the parent: toParent (2,0), no rotation and parentScale 0.5 give
				// an offset of (1,0).
				m_parentOffset = rotated - scaled;
				isDirtyParent = true;
			}
		}
		else
		{
			m_parentScale = Vector2.one;
			m_parentOffset = Vector2.zero;
		}
	}

	private void UpdateChildren(Transform t)
	{
		foreach (TwoDeeSprite child in children)
		{
			// Each child is tied to this sprite and committed, so its next LateUpdate rebuilds
			// against the new parent data.
			child.parent = (TwoDeeSprite)this;
			child.Commit();
		}
	}

	public void UpdateMesh(bool useSavedData = false)
	{
		MeshData meshData = GetMeshData(useSavedData ? GetSavedMeshData() : null);
		Mesh mesh = GetMesh();
		// When the new arrays are shorter, triangles are set first so no index points past the
		// vertex array; when they are longer, vertices go first for the same reason, since
		// GetMeshData is virtual and lengths can vary.
		if (meshData.tris.Length < mesh.triangles.Length || meshData.vertices.Length < mesh.vertices.Length)
		{
			mesh.triangles = meshData.tris;
			mesh.vertices = meshData.vertices;
		}
		else
		{
			mesh.vertices = meshData.vertices;
			mesh.triangles = meshData.tris;
		}
		mesh.uv = meshData.uv;
		mesh.colors32 = meshData.colors;
		mesh.RecalculateBounds();
		m_meshF.sharedMesh = mesh;
		m_saveMaterial = TwoDeeManager.GetMaterial(m_atlas, m_material, m_singleImageValid, m_singleImage);
		m_rend.sharedMaterial = m_saveMaterial;
	}

	public virtual MeshData GetMeshData(MeshData savedData = null)
	{
		BuildMeshData();
		return GetSavedMeshData();
	}

	public MeshData GetSavedMeshData()
	{
		if (m_savedMeshData == null)
		{
			BuildMeshData();
		}
		return m_savedMeshData.Copy();
	}

	private void BuildMeshData()
	{
		Rect rect = TwoDeeManager.GetTextureData(m_atlas, m_texture, m_singleImageValid);
		Vector2 atlasSize = TwoDeeManager.GetAtlasSize(m_atlas, m_material, m_singleImageValid, m_singleImage);
		if (m_singleImageValid)
		{
			// A single image uses its whole size with its origin at zero instead of an atlas
			// entry.
			rect.width = atlasSize.x;
			rect.height = atlasSize.y;
			rect.x = 0f;
			rect.y = 0f;
		}
		// -1, 0 or 1 shifts the quad so an edge or the centre sits on the pivot, for NEGATIVE
		// versus any other non-centre value.
		float alignOffsetX = (alignX != TwoDeeAlign.CENTER) ? (alignX == TwoDeeAlign.NEGATIVE ? -1 : 1) : 0;
		float alignOffsetY = (alignY != TwoDeeAlign.CENTER) ? (alignY == TwoDeeAlign.NEGATIVE ? -1 : 1) : 0;
		// Example: a 64-pixel-wide entry with a scale density of 100 and all scales at 1 gives
		// halfWidth 0.32; CENTER spans x from -0.32 to 0.32, NEGATIVE from -0.64 to 0, and any
		// other value from 0 to 0.64.
		float halfUnitsPerPixel = 1f / (2f * TwoDeeManager.GetScaleDensity());
		float halfWidth = rect.width * halfUnitsPerPixel * scale[0] * parentScale[0];
		float halfHeight = rect.height * halfUnitsPerPixel * scale[1] * parentScale[1];
		Vector3[] vertices = new Vector3[4]
		{
			VoHelp.Vec3(halfWidth + halfWidth * alignOffsetX, -halfHeight + halfHeight * alignOffsetY, 0f) + parentOffset,
			VoHelp.Vec3(-halfWidth + halfWidth * alignOffsetX, -halfHeight + halfHeight * alignOffsetY, 0f) + parentOffset,
			VoHelp.Vec3(-halfWidth + halfWidth * alignOffsetX, halfHeight + halfHeight * alignOffsetY, 0f) + parentOffset,
			VoHelp.Vec3(halfWidth + halfWidth * alignOffsetX, halfHeight + halfHeight * alignOffsetY, 0f) + parentOffset
		};
		int[] tris = new int[6] { 0, 1, 3, 1, 2, 3 };
		Color32[] colors = new Color32[4]
		{
			color,
			color,
			color,
			color
		};
		float halfTexelU = 0f;
		float halfTexelV = 0f;
		// Off OpenGL the UVs shift by half a texel, right in u and down in v; on a 1024-pixel
		// atlas that shift is 0.5/1024, about 0.00049.
		if (!TwoDeeManager.isOpenGL)
		{
			halfTexelU = 0.5f / atlasSize.x;
			halfTexelV = -0.5f / atlasSize.y;
		}
		// Pixel rects count y from the top, so v is flipped: an entry at y 0 that is 64 high, on a
		// 1024-high atlas, starts at v (1024 - 0 - 64)/1024 = 0.9375.
		Rect uvRect = m_singleImageValid ? new Rect(0f, 0f, 1f, 1f) : new Rect(rect.x / atlasSize.x + halfTexelU, (atlasSize.y - rect.y - rect.height) / atlasSize.y + halfTexelV, rect.width / atlasSize.x, rect.height / atlasSize.y);
		// UV corners follow the same bottom-right, bottom-left, top-left, top-right order as the
		// vertices.
		Vector2[] uv = new Vector2[4]
		{
			VoHelp.Vec2(uvRect.xMax, uvRect.yMin),
			VoHelp.Vec2(uvRect.xMin, uvRect.yMin),
			VoHelp.Vec2(uvRect.xMin, uvRect.yMax),
			VoHelp.Vec2(uvRect.xMax, uvRect.yMax)
		};
		m_savedMeshData = new MeshData();
		m_savedMeshData.vertices = vertices;
		m_savedMeshData.uv = uv;
		m_savedMeshData.colors = colors;
		m_savedMeshData.tris = tris;
	}

	public void ClearAll()
	{
		// Leaves GetMesh returning null, so CreateMesh must run again before UpdateMesh.
		if (m_rend != null)
		{
			m_rend.sharedMaterial = null;
		}
		if (m_meshF != null)
		{
			m_meshF.sharedMesh = null;
		}
		m_meshA = null;
		m_saveMaterial = null;
		m_savedMeshData = null;
	}

	private void OnDisable()
	{
		if (!Application.isPlaying)
		{
			// In the editor AwakePlus returns early unless forced, so the components may not be
			// cached yet.
			if (m_rend == null)
			{
				m_rend = GetComponent<Renderer>();
			}
			if (m_meshF == null)
			{
				m_meshF = GetComponent(typeof(MeshFilter)) as MeshFilter;
			}
			if (!gameObject.activeInHierarchy)
			{
				ClearAll();
			}
		}
	}

	public void SaveStringValues()
	{
		m_saveAtlas = Enum.GetNames(typeof(TwoDee.Atlas))[m_atlas];
		string[] textureNames = Enum.GetNames(TwoDee.AtlasRef[m_atlas]);
		// Because of the clamp, an index of -1 from a failed lookup saves the first texture name.
		m_saveTexture = textureNames[Mathf.Clamp(m_texture, 0, textureNames.Length - 1)];
	}

	public void LoadStringValues()
	{
		if (Application.isPlaying)
		{
			return;
		}
		string[] names = Enum.GetNames(typeof(TwoDee.Atlas));
		// A name with no match leaves the current index unchanged; the texture lookup then uses
		// the atlas just restored.
		for (int i = 0; i < names.Length; i++)
		{
			if (names[i] == m_saveAtlas)
			{
				m_atlas = i;
				break;
			}
		}
		string[] textureNames = Enum.GetNames(TwoDee.AtlasRef[m_atlas]);
		for (int j = 0; j < textureNames.Length; j++)
		{
			if (textureNames[j] == m_saveTexture)
			{
				m_texture = j;
				break;
			}
		}
	}

	public void SetTexture(string atlas, string texture)
	{
		SetAtlas(atlas);
		SetTexture(texture);
	}

	public void SetTexture(string texture)
	{
		// Allows one retry in the original atlas when the name is missing from the palette atlas.
		usePalette = true;
		SetTexture(GetTextureIndex(texture));
	}

	public void SetTexture(int textureIndex)
	{
		// Marks dirty only on a real change; an unknown name stores -1.
		m_dirty = m_dirty || m_texture != textureIndex;
		m_texture = textureIndex;
	}

	public int GetTextureIndex(string texture)
	{
		string[] textureNames = Enum.GetNames(TwoDee.AtlasRef[m_atlas]);
		for (int i = 0; i < textureNames.Length; i++)
		{
			if (textureNames[i] == texture)
			{
				return i;
			}
		}
		// Clearing usePalette first limits the recursion to one retry; a second miss logs and
		// returns -1.
		if (!string.IsNullOrEmpty(palette) && usePalette)
		{
			usePalette = false;
			SetAtlas(GetAtlasIndex(originalAtlasName));
			return GetTextureIndex(texture);
		}
		Debug.LogError("CANNOT FIND TEXTURE NAMED '" + texture + "'", this);
		return -1;
	}

	public string GetTextureName()
	{
		string[] textureNames = Enum.GetNames(TwoDee.AtlasRef[m_atlas]);
		return textureNames[Mathf.Clamp(m_texture, 0, textureNames.Length - 1)];
	}

	public static int GetTextureIndex(string texture, string atlas)
	{
		return GetTextureIndex(texture, GetAtlasIndex(atlas));
	}

	public static int GetTextureIndex(string texture, int atlas)
	{
		string[] textureNames = Enum.GetNames(TwoDee.AtlasRef[atlas]);
		for (int i = 0; i < textureNames.Length; i++)
		{
			if (textureNames[i] == texture)
			{
				return i;
			}
		}
		return -1;
	}

	public void SetAtlas(string atlas)
	{
		SetAtlas(GetAtlasIndex(atlas));
	}

	public void SetAtlas(int atlasIndex)
	{
		m_atlas = atlasIndex;
		m_dirty = true;
	}

	public static int GetAtlasIndex(string atlas, bool throwError = true)
	{
		string[] atlasNames = TwoDee.AtlasNames;
		for (int i = 0; i < atlasNames.Length; i++)
		{
			if (atlasNames[i] == atlas)
			{
				return i;
			}
		}
		// throwError only decides whether to log; the method returns -1 either way.
		if (throwError)
		{
			Debug.LogError("CANNOT FIND ATLAS NAMED '" + atlas + "'");
		}
		return -1;
	}

	public void SetPalette(string newPalette)
	{
		// Strips the first copy of the suffix from originalAtlasName for good, then looks up the
		// name plus the suffix: with originalAtlasName XB and newPalette B, the name becomes X and
		// the lookup uses XB.
		if (originalAtlasName.Contains(newPalette))
		{
			originalAtlasName = originalAtlasName.Remove(originalAtlasName.IndexOf(newPalette), newPalette.Length);
		}
		int atlasIndex = GetAtlasIndex(originalAtlasName + newPalette, false);
		if (atlasIndex == -1)
		{
			return;
		}
		palette = newPalette;
		usePalette = true;
		string textureName = GetTextureName();
		string[] names = Enum.GetNames(TwoDee.AtlasRef[atlasIndex]);
		bool hasTexture = false;
		// Texture names match ignoring case here; if the palette atlas lacks the current texture,
		// the atlas stays, though palette is still recorded.
		for (int i = 0; i < names.Length; i++)
		{
			if (string.Compare(textureName, names[i], StringComparison.OrdinalIgnoreCase) == 0)
			{
				hasTexture = true;
				break;
			}
		}
		if (hasTexture)
		{
			SetAtlas(atlasIndex);
			SetTexture(textureName);
		}
		if (m_singleImageValid)
		{
			CreateMesh(true);
		}
	}

	public TwoDeeSprite parent
	{
		get
		{
			return m_parent;
		}
		set
		{
			m_parent = value;
		}
	}

	public Vector3 parentOffset
	{
		get
		{
			return m_parentOffset;
		}
	}

	public Vector2 parentScale
	{
		get
		{
			return m_parentScale;
		}
	}

	public Vector2 scale
	{
		get
		{
			return VoHelp.Vec2(scaleX, scaleY);
		}
		set
		{
			scaleX = value[0];
			scaleY = value[1];
		}
	}

	public bool visible
	{
		get
		{
			return m_visible;
		}
		set
		{
			if (m_visible == value)
			{
				return;
			}
			m_visible = value;
			if (m_visible)
			{
				// Showing only marks the sprite dirty; the next LateUpdate rebuilds the quad.
				m_dirty = true;
				return;
			}
			// Hiding moves every vertex to one point 4000 units along each axis, so both triangles
			// have zero area. The mesh is uploaded at once because LateUpdate skips hidden sprites
			// in play mode.
			MeshData savedMeshData = GetSavedMeshData();
			for (int i = 0; i < savedMeshData.vertices.Length; i++)
			{
				savedMeshData.vertices[i] = Vector3.one * 4000f;
			}
			Mesh mesh = GetMesh();
			mesh.triangles = savedMeshData.tris;
			mesh.vertices = savedMeshData.vertices;
			mesh.uv = savedMeshData.uv;
			mesh.colors32 = savedMeshData.colors;
			mesh.RecalculateBounds();
			m_meshF.sharedMesh = mesh;
			m_saveMaterial = TwoDeeManager.GetMaterial(m_atlas, m_material, m_singleImageValid, m_singleImage);
			m_rend.sharedMaterial = m_saveMaterial;
		}
	}
}
