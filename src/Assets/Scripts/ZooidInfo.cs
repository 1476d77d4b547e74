/*
 * Asset data describing one kind of zooid: its identifier, cost, display texts and image, growth
 * sounds, native environment, connection colour and angles, connector and breed. The values are
 * authored in the inspector through serialized private fields and read through getter-only
 * properties.
 */
using UnityEngine;

public class ZooidInfo : ScriptableObject
{
	public string ID
	{
		get
		{
			return this.id;
		}
	}

	public int Cost
	{
		get
		{
			return this.cost;
		}
	}

	public string UIName
	{
		get
		{
			return this.uiName;
		}
	}

	public string UILatinName
	{
		get
		{
			return this.uiLatinName;
		}
	}

	public string UIDescription
	{
		get
		{
			return this.uiDescription;
		}
	}

	public Sprite UIImage
	{
		get
		{
			return this.uiImage;
		}
	}

	public AudioClip GrowthPickupSound
	{
		get
		{
			return this.growthPickupSound;
		}
	}

	public AudioClip GrowthPlaceSound
	{
		get
		{
			return this.growthPlaceSound;
		}
	}

	public EnvironmentSettings NativeEnvironment
	{
		get
		{
			return this.nativeEnvironment;
		}
	}

	public Color ConnectionColor
	{
		get
		{
			return this.connectionColor;
		}
	}

	public ZooidInfo.ZooidBreed Breed
	{
		get
		{
			return this.breed;
		}
	}

	public float[] ConnectionAngles
	{
		get
		{
			return this.connectionAngles;
		}
	}

	public float ConnectionOffset
	{
		get
		{
			return this.connectionOffset;
		}
	}

	public GraphicsConnector ZooidConnector
	{
		get
		{
			return this.zooidConnector;
		}
	}

	[SerializeField]
	private string id;

	[SerializeField]
	private int cost;

	[SerializeField]
	private string uiName;

	[SerializeField]
	private string uiLatinName;

	/// <summary>
	/// Multiline lets the inspector edit the description across several lines.
	/// </summary>
	[SerializeField]
	[Multiline]
	private string uiDescription;

	[SerializeField]
	private Sprite uiImage;

	[SerializeField]
	private AudioClip growthPickupSound;

	[SerializeField]
	private AudioClip growthPlaceSound;

	[SerializeField]
	private EnvironmentSettings nativeEnvironment;

	[SerializeField]
	private Color connectionColor;

	[SerializeField]
	private ZooidInfo.ZooidBreed breed;

	/// <summary>
	/// The default gives 16 evenly spaced directions, 22.5 degrees apart, from 0 to 337.5.
	/// </summary>
	[SerializeField]
	private float[] connectionAngles = new float[]
	{
		0f,
		22.5f,
		45f,
		67.5f,
		90f,
		112.5f,
		135f,
		157.5f,
		180f,
		202.5f,
		225f,
		247.5f,
		270f,
		292.5f,
		315f,
		337.5f
	};

	/// <summary>
	/// Defaults to 0.25.
	/// </summary>
	[SerializeField]
	private float connectionOffset = 0.25f;

	[SerializeField]
	private GraphicsConnector zooidConnector;

	/// <summary>
	/// Serialized enum fields store the integer value, so reordering these entries would change
	/// what saved assets mean; None is 4.
	/// </summary>
	public enum ZooidBreed
	{
		Alien,
		Sea,
		Bug,
		Bone,
		None
	}
}
