using System;
using UnityEngine;

/// <summary>
/// Draws one quad from an atlas region, scaled and offset by an optional parent sprite.
/// </summary>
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
		/// Shallow copy: arrays are shared, so editing a copy's vertices also edits the saved data.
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
		// In edit mode the build runs only when forced; OnEnable calls Awake only while playing.
		if (!Application.isPlaying && !forced)
		{
			return;
		}
		if (trans == null)
		{
			trans = base.transform;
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
		// Index 0 is treated like an unset name, so the current atlas is taken as the base for
		// palette swaps.
		if (string.IsNullOrEmpty(originalAtlasName) || GetAtlasIndex(originalAtlasName) == 0)
		{
			SaveStringValues();
			originalAtlasName = m_saveAtlas;
		}
		TwoDeeManager.ReportDefaultTexture(m_atlas, m_rend.sharedMaterial);
		TwoDeeManager.RegisterSprite(this);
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

	/// <summary>
	/// Restores the cached material if anything else replaced it on the renderer.
	/// </summary>
	public virtual void Update()
	{
		if (m_rend.sharedMaterial != m_saveMaterial)
		{
			m_rend.sharedMaterial = m_saveMaterial;
		}
		TwoDeeManager.Update();
	}

	public void LateUpdate()
	{
		if (!m_visible && Application.isPlaying)
		{
			return;
		}
		TwoDeeManager.LateUpdate();
		// A scale change needs only a light rebuild of vertices, not new texture data.
		if (m_oldScaleX != scaleX || m_oldScaleY != scaleY)
		{
			m_dirtyLight = true;
			m_oldScaleX = scaleX;
			m_oldScaleY = scaleY;
		}
		bool dirty = m_dirty || m_dirtyLight || TwoDeeManager.globalDirty;
		// Runs every frame so children see isDirtyParent for this frame even when this sprite is
		// clean.
		HandleParents(dirty);
		if (dirty)
		{
			if (!Application.isPlaying)
			{
				LoadStringValues();
			}
			// Light updates reuse saved data, but GetMeshData rebuilds regardless of the argument.
			UpdateMesh(m_dirtyLight && !m_dirty);
			UpdateChildren(trans);
		}
		m_dirty = false;
		m_dirtyLight = false;
		// Cleared so the next frame can detect new transform changes.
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
		// A fresh build keeps the existing shared mesh, which may be shared with another sprite.
		if (!fresh && (bool)m_meshF.sharedMesh)
		{
			UnityEngine.Object.DestroyImmediate(m_meshF.sharedMesh);
		}
		if ((bool)m_meshA)
		{
			UnityEngine.Object.DestroyImmediate(m_meshA);
		}
		m_meshA = new Mesh();
		Vector3[] vertices = new Vector3[4]
		{
			VoHelp.Vec3(1f, -1f, 0f),
			VoHelp.Vec3(-1f, -1f, 0f),
			VoHelp.Vec3(-1f, 1f, 0f),
			VoHelp.Vec3(1f, 1f, 0f)
		};
		// Two triangles over corners 0-1-3 and 1-2-3; BuildMeshData must keep the same corner
		// order.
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
		if ((bool)m_parent)
		{
			if (dirty || m_parent.isDirtyParent)
			{
				// Scales accumulate down the chain: parent scale 2 under a grandparent scale 0.5
				// gives 1.
				m_parentScale[0] = m_parent.parentScale[0] * m_parent.scale[0];
				m_parentScale[1] = m_parent.parentScale[1] * m_parent.scale[1];
				Vector2 vector = m_parent.trans.position - trans.position;
				Vector2 vector2 = Vector2.zero;
				float num = trans.rotation.eulerAngles.z * Mathf.Deg2Rad;
				vector2.x = Mathf.Cos(num) * vector.x + Mathf.Sin(num) * vector.y;
				// Distance to the parent, turned by this sprite's z rotation, then scaled; the
				// offset is the difference so the quad shrinks or grows toward the parent's
				// position.
				vector2.y = -Mathf.Sin(num) * vector.x + Mathf.Cos(num) * vector.y;
				Vector2 vector3 = vector2;
				vector3[0] *= m_parentScale[0];
				vector3[1] *= m_parentScale[1];
				m_parentOffset = vector2 - vector3;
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
		TwoDeeSprite[] array = children;
		foreach (TwoDeeSprite twoDeeSprite in array)
		{
			twoDeeSprite.parent = (TwoDeeSprite)this;
			twoDeeSprite.Commit();
		}
	}

	public void UpdateMesh(bool useSavedData = false)
	{
		MeshData meshData = GetMeshData(useSavedData ? GetSavedMeshData() : null);
		Mesh mesh = GetMesh();
		// Setting the smaller array first keeps triangle indices within the vertex count at every
		// step.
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
			rect.width = atlasSize.x;
			rect.height = atlasSize.y;
			rect.x = 0f;
			rect.y = 0f;
		}
		// -1, 0 or 1 shifts the quad so an edge or the centre sits on the pivot, for enum value 0
		// versus any other non-centre value.
		float num = ((alignX != TwoDeeAlign.CENTER) ? ((int)alignX == 0) ? (-1) : 1 : 0);
		float num2 = ((alignY != TwoDeeAlign.CENTER) ? ((int)alignY == 0) ? (-1) : 1 : 0);
		// Half-extent per pixel, e.g. density 100 and a 200 px wide region give half-width 1 at
		// scale 1.
		float num3 = 1f / (2f * TwoDeeManager.GetScaleDensity());
		float num4 = rect.width * num3 * scale[0] * parentScale[0];
		float num5 = rect.height * num3 * scale[1] * parentScale[1];
		Vector3[] vertices = new Vector3[4]
		{
			VoHelp.Vec3(num4 + num4 * num, 0f - num5 + num5 * num2, 0f) + parentOffset,
			VoHelp.Vec3(0f - num4 + num4 * num, 0f - num5 + num5 * num2, 0f) + parentOffset,
			VoHelp.Vec3(0f - num4 + num4 * num, num5 + num5 * num2, 0f) + parentOffset,
			VoHelp.Vec3(num4 + num4 * num, num5 + num5 * num2, 0f) + parentOffset
		};
		int[] tris = new int[6] { 0, 1, 3, 1, 2, 3 };
		Color32[] colors = new Color32[4]
		{
			color,
			color,
			color,
			color
		};
		float num6 = 0f;
		float num7 = 0f;
		// Half-texel shift applied outside OpenGL; y is negative because atlas rects count from
		// the top.
		if (!TwoDeeManager.isOpenGL)
		{
			num6 = 0.5f / atlasSize.x;
			num7 = -0.5f / atlasSize.y;
		}
		// Atlas y runs down and UVs run up, so y is flipped: a 10 px tall region at y 0 in a 100
		// px atlas gives v 0.9 to 1.
		Rect rect2 = ((!m_singleImageValid) ? new Rect(rect.x / atlasSize.x + num6, (atlasSize.y - rect.y - rect.height) / atlasSize.y + num7, rect.width / atlasSize.x, rect.height / atlasSize.y) : new Rect(0f, 0f, 1f, 1f));
		Vector2[] uv = new Vector2[4]
		{
			VoHelp.Vec2(rect2.xMax, rect2.yMin),
			VoHelp.Vec2(rect2.xMin, rect2.yMin),
			VoHelp.Vec2(rect2.xMin, rect2.yMax),
			VoHelp.Vec2(rect2.xMax, rect2.yMax)
		};
		m_savedMeshData = new MeshData();
		m_savedMeshData.vertices = vertices;
		m_savedMeshData.uv = uv;
		m_savedMeshData.colors = colors;
		m_savedMeshData.tris = tris;
	}

	public void ClearAll()
	{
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
			if (m_rend == null)
			{
				m_rend = GetComponent<Renderer>();
			}
			if (m_meshF == null)
			{
				m_meshF = GetComponent(typeof(MeshFilter)) as MeshFilter;
			}
			// Only in the editor, and only when the object itself is inactive, are the mesh and
			// material released.
			if (!base.gameObject.activeInHierarchy)
			{
				ClearAll();
			}
		}
	}

	public void SaveStringValues()
	{
		m_saveAtlas = Enum.GetNames(typeof(TwoDee.Atlas))[m_atlas];
		string[] array = Enum.GetNames(TwoDee.AtlasRef[m_atlas]);
		// Clamped so an out-of-range index still saves a valid name.
		m_saveTexture = array[Mathf.Clamp(m_texture, 0, array.Length - 1)];
	}

	public void LoadStringValues()
	{
		if (Application.isPlaying)
		{
			return;
		}
		string[] names = Enum.GetNames(typeof(TwoDee.Atlas));
		for (int i = 0; i < names.Length; i++)
		{
			if (names[i] == m_saveAtlas)
			{
				m_atlas = i;
				break;
			}
		}
		// Indices are recovered from names so enum reordering doesn't shift the chosen atlas or
		// texture.
		string[] names2 = Enum.GetNames(TwoDee.AtlasRef[m_atlas]);
		for (int j = 0; j < names2.Length; j++)
		{
			if (names2[j] == m_saveTexture)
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
		usePalette = true;
		SetTexture(GetTextureIndex(texture));
	}

	public void SetTexture(int textureIndex)
	{
		m_dirty = m_dirty || m_texture != textureIndex;
		m_texture = textureIndex;
	}

	public int GetTextureIndex(string texture)
	{
		string[] array = Enum.GetNames(TwoDee.AtlasRef[m_atlas]);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == texture)
			{
				return i;
			}
		}
		// A name absent from a palette atlas is retried once in the base atlas; usePalette is
		// cleared first so the recursion stops.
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
		string[] array = Enum.GetNames(TwoDee.AtlasRef[m_atlas]);
		return array[Mathf.Clamp(m_texture, 0, array.Length - 1)];
	}

	public static int GetTextureIndex(string texture, string atlas)
	{
		return GetTextureIndex(texture, GetAtlasIndex(atlas));
	}

	public static int GetTextureIndex(string texture, int atlas)
	{
		string[] array = Enum.GetNames(TwoDee.AtlasRef[atlas]);
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == texture)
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
		if (throwError)
		{
			Debug.LogError("CANNOT FIND ATLAS NAMED '" + atlas + "'");
		}
		return -1;
	}

	public void SetPalette(string newPalette)
	{
		// Strips the palette suffix if it's already in the base name, so switching doesn't stack
		// suffixes.
		if (originalAtlasName.Contains(newPalette))
		{
			originalAtlasName = originalAtlasName.Remove(originalAtlasName.IndexOf(newPalette), newPalette.Length);
		}
		int atlasIndex = GetAtlasIndex(originalAtlasName + newPalette, false);
		// An unknown palette atlas leaves the sprite unchanged.
		if (atlasIndex == -1)
		{
			return;
		}
		palette = newPalette;
		usePalette = true;
		string textureName = GetTextureName();
		string[] names = Enum.GetNames(TwoDee.AtlasRef[atlasIndex]);
		bool flag = false;
		for (int i = 0; i < names.Length; i++)
		{
			// Only switches when the new atlas has the same texture name, ignoring case.
			if (string.Compare(textureName, names[i], StringComparison.OrdinalIgnoreCase) == 0)
			{
				flag = true;
				break;
			}
		}
		if (flag)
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
				m_dirty = true;
				return;
			}
			// Hiding moves every vertex to 4000 instead of disabling the renderer; showing again
			// just marks a rebuild.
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
