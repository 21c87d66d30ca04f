/*
 * Draws immediate-style debug output using pooled EzGui objects and Unity's GL calls. The 2D calls
 * (text2d, texture2d, rect2d) each take a text or sprite object from a free list and place it
 * through createEzGuiPosition. That object stays visible until frameStart() deactivates every used
 * object and returns it to its free list, so frameStart() belongs at the top of each frame, before
 * any 2D call. The 3D calls (line3d, quad3d, aabox3d) only queue points and colours, and
 * render3d() emits and empties those queues through GL, so it must run where immediate GL drawing
 * is allowed. The constructor builds the 3D material and the lists, and init() must follow before
 * any 2D draw because it creates the root object and loads the prefabs the pools clone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GrRenderer : GrSingleton<GrRenderer>
{
	/// <summary>
	/// Each 2D object gets its own z. The first one after frameStart sits at -49.0, the next at
	/// -49.01, then -49.02, so a later draw in the same frame always has a more negative z than an
	/// earlier one.
	/// </summary>
	private const float kInitialZ		= -49.0f;
	private const float kIncrementZ		= -0.01f;

	//-------------------------------------------------------------------------

	public GrRenderer()
	{
		createMaterial3d();

		mUsedSprites = new List<SimpleSprite>();
		mFreeSprites = new List<SimpleSprite>();

		mUsedSpriteTexts = new List<SpriteText>();
		mFreeSpriteTexts = new List<SpriteText>();

		// Half the height of the EzGui view in its own units; init and createEzGuiPosition both
		// scale screen pixels against this value.
		mOrthoHeight	= 384;
		// The screen size is captured once here, and createEzGuiPosition keeps using these halves
		// even if the screen size changes later.
		mHalfWidth		= Screen.width / 2.0f;
		mHalfHeight		= Screen.height / 2.0f;

		mWorldMatrix = Matrix4x4.identity;
	}

	//-----------------------------------------------------------------------------

	public void init()
	{
		mRootObject	= new GameObject("GrRenderer");
		// Marking the root to survive scene loads also keeps the pooled objects parented under it,
		// so the pools stay valid across levels.
		UnityEngine.Object.DontDestroyOnLoad(mRootObject);

		mConsoleTextResource = Resources.Load("Core/GUI/Generic/UiPrefabConsoleText") as GameObject;

		// The sprite prefab is instantiated once as a template that getSprite clones, whereas
		// getSpriteText clones the loaded text asset directly.
		mSpriteResource = UnityEngine.Object.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabDebugRenderSprite")) as GameObject;
		UnityEngine.Object.DontDestroyOnLoad(mSpriteResource);

		mWhiteTexture = Resources.Load("Core/Misc/Textures/White") as Texture2D;

		// The scale converts pixels to view units. With mOrthoHeight at 384, a 768-pixel screen
		// gives 384*2/768 = 1.0 and a 1536-pixel screen gives 0.5. Only the sprite template
		// receives this scale, so every sprite cloned from it inherits it while text objects do
		// not.
		float scale = mOrthoHeight * 2 / Screen.height;

		mSpriteResource.transform.localScale = new Vector3(scale, scale, 1.0f);
	}

	//-----------------------------------------------------------------------------

	public float calculateWidth(string text)
	{
		// A fixed 11 units per character, so "hello" gives 55; the font's actual glyph widths are
		// not consulted.
		float adjust = text.Length * 11.0f;
		return adjust;
	}

	//-----------------------------------------------------------------------------

	public void frameStart()
	{
		// Text objects are reset to white and empty before going back on the free list, so a
		// reused one never shows the colour or string from a previous frame.
		foreach (SpriteText t in mUsedSpriteTexts)
		{
			t.SetColor(Color.white);
			t.Text = string.Empty;
			t.gameObject.active = false;
			mFreeSpriteTexts.Add(t);
		}
		mUsedSpriteTexts.Clear();

		foreach (SimpleSprite s in mUsedSprites)
		{
			s.gameObject.active = false;
			// Sprites get the white texture back because texture2d swaps textures on them; without
			// this, a sprite later reused by rect2d would still carry an earlier texture.
			s.SetTexture(mWhiteTexture);
			mFreeSprites.Add(s);
		}
		mUsedSprites.Clear();

		// Restarting z every frame keeps the per-draw offset from growing without bound.
		mCurrentZ = kInitialZ;
	}

	//-------------------------------------------------------------------------

	public void frameEnd()
	{

	}

	//-------------------------------------------------------------------------
	// Quality
	//-------------------------------------------------------------------------
	public void decreaseQuality()
	{
		QualitySettings.DecreaseLevel();
		
		printQualityDetails();
	}

	//-------------------------------------------------------------------------

	public void increaseQuality()
	{
		QualitySettings.IncreaseLevel();
		
		printQualityDetails();
	}

	//-------------------------------------------------------------------------

	public void printQualityDetails()
	{
		GrConsole console = GrSingleton<GrConsole>.getInstance();
		// The level is printed both as its number and as its enum name.
		console.addMessage(GrConsole.eType.Message, string.Format("Current quality settings: {0} ({1}).\n", (int)QualitySettings.currentLevel, QualitySettings.currentLevel.ToString()));
		// The value printed as "Max Mipmap Level" is masterTextureLimit, the number of top mip
		// levels Unity skips; 0 means full-resolution textures.
		console.addMessage(GrConsole.eType.Message, string.Format("Max Mipmap Level: {0}.\n", QualitySettings.masterTextureLimit));
	}

	//-------------------------------------------------------------------------

	public void decreaseMaxMipmapLevel()
	{
		// The limit is clamped at 0, while increaseMaxMipmapLevel raises it with no upper check of
		// its own.
		if (QualitySettings.masterTextureLimit > 0)
		{
			QualitySettings.masterTextureLimit--;
		}

		printQualityDetails();
	}

	//-------------------------------------------------------------------------

	public void increaseMaxMipmapLevel()
	{
		QualitySettings.masterTextureLimit++;

		printQualityDetails();
	}

	//-------------------------------------------------------------------------
	// 2d 
	//-------------------------------------------------------------------------
	public void text2d(Rect rect, string text)
	{
		SpriteText spriteText = getSpriteText();
		spriteText.Text = text;

		Vector3 position = new Vector3(rect.x, rect.y, 0.0f);
		// Only the rect's top-left corner is used, so width and height have no effect on where the
		// text is placed.
		spriteText.gameObject.transform.localPosition = createEzGuiPosition(position);
	}

	//-------------------------------------------------------------------------

	public void text2d(Rect rect, string text, Color color)
	{
		SpriteText spriteText = getSpriteText();

		spriteText.Text = text;
		// The overload without a colour leaves whatever colour the object already has: white for a
		// recycled object (frameStart resets it), or the prefab's colour for a fresh clone.
		spriteText.SetColor(color);

		Vector3 position = new Vector3(rect.x, rect.y, 0.0f);
		spriteText.gameObject.transform.localPosition = createEzGuiPosition(position);
	}

	//-------------------------------------------------------------------------
	// 2d - line
	//-------------------------------------------------------------------------
	public void line2d(float x0, float y0, float x1, float y1, Color color)
	{
		line2d(new Vector2(x0, y0), new Vector2(x1, y1), color);
	}

	//-------------------------------------------------------------------------

	public void line2d(Vector2 p0, Vector2 p1, Color color)
	{
	}

	//-------------------------------------------------------------------------

	public void lineRect2d(Vector2 start, Vector2 end, Color color)
	{
		// t1 and t2 are the other two corners of the box, so the four calls pass line2d every
		// edge, two from each given corner.
		Vector2 t1 = new Vector2(start.x, end.y);
		Vector2 t2 = new Vector2(end.x, start.y);

		line2d(start, t2, color);
		line2d(start, t1, color);
		line2d(end, t2, color);
		line2d(end, t1, color);
	}

	//-------------------------------------------------------------------------

	public void lineRect2d(Rect rect, Color color)
	{
		// The rect is turned into its top-left and bottom-right corners for the corner-based
		// overload.
		Vector2 v0 = new Vector2(rect.x, rect.y);
		Vector2 v1 = new Vector2(rect.x + rect.width, rect.y + rect.height);

		lineRect2d(v0, v1, color);
	}

	//-------------------------------------------------------------------------
	// 2d - quad
	//-------------------------------------------------------------------------
	public void quad2d(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, Color color)
	{

	}

	//-------------------------------------------------------------------------
	// 2d - texture
	//-------------------------------------------------------------------------
	public void texture2d(Rect rect, Texture2D texture)
	{
		SimpleSprite sprite = getSprite();	
	
		// Set the scale
		float width		= rect.width;
		float height	= rect.height;

		// The position passed is the rect's centre: a rect at (100, 50) with size 200x100 is
		// centred at (200, 100) before conversion.
		Vector3 position = new Vector3(rect.x + width / 2, rect.y + height / 2, 0.0f);
		sprite.transform.localPosition = createEzGuiPosition(position);

		// Set the texture
		int textureWidth	= texture.width;
		int textureHeight	= texture.height;
		
		// White is set explicitly because a pooled sprite may still carry a colour from rect2d,
		// and frameStart does not reset sprite colours.
		sprite.SetColor(Color.white);
		sprite.SetTexture(texture);
		// Pixel dimensions are set to the texture's own size, SetSize then sizes the sprite to the
		// rect, and UpdateUVs recomputes the mapping for the new texture.
		sprite.SetPixelDimensions(new Vector2(textureWidth, textureHeight));

		sprite.SetSize(width, height);
		sprite.UpdateUVs();
	}

	//-------------------------------------------------------------------------
	// 2d - rect
	//-------------------------------------------------------------------------
	public void rect2d(Vector2 start, Vector2 end, Color color)
	{
		SimpleSprite sprite = getSprite();

		// Update Scale
		float width		= end.x - start.x;
		float height	= end.y - start.y;

		// The centre of the two corners, widened from Vector2 to Vector3 with z at 0. A start of
		// (10, 20) and an end of (110, 70) give width 100, height 50 and centre (60, 45).
		Vector3 position = start + (end - start) / 2.0f;
		sprite.transform.localPosition = createEzGuiPosition(position);

		// Update Color
		sprite.SetColor(color);

		// Update Size
		sprite.SetSize(width, height);
	}

	//-------------------------------------------------------------------------

	public void rect2d(Rect rect, Color color)
	{
		Vector2 v0 = new Vector2(rect.x, rect.y);
		Vector2 v1 = new Vector2(rect.x + rect.width, rect.y + rect.height);

		rect2d(v0, v1, color);
	}

	//-------------------------------------------------------------------------
	// 3d - line
	//-------------------------------------------------------------------------
	public void line3d(Vector3 start, Vector3 end, Color color)
	{
		// Points are stored in pairs with one colour per line, so line i uses points 2i and 2i+1;
		// renderLines3d relies on this pairing.
		mLinePoints3d.Add(start);
		mLinePoints3d.Add(end);
		mLineColors3d.Add(color);
	}

	//-------------------------------------------------------------------------
	// 3d - quad
	//-------------------------------------------------------------------------
	public void quad3d(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Color color)
	{
		// Four points are stored per quad with one colour, so quad i uses points 4i to 4i+3 in
		// renderQuads3d.
		mQuadPoints3d.Add(p0);
		mQuadPoints3d.Add(p1);
		mQuadPoints3d.Add(p2);
		mQuadPoints3d.Add(p3);
		mQuadColors3d.Add(color);
	}

	//-------------------------------------------------------------------------
	// 3d - aabox
	//-------------------------------------------------------------------------
	public void aabox3d(Vector3 minPoint, Vector3 maxPoint, Color color)
	{
		// Corner k takes the max value on x when bit 0 of k is set, on y for bit 1 and on z for
		// bit 2; for example, corner 5 is (max.x, min.y, max.z).
		Vector3[] v = { new Vector3(minPoint.x, minPoint.y, minPoint.z),
						new Vector3(maxPoint.x, minPoint.y, minPoint.z),
						new Vector3(minPoint.x, maxPoint.y, minPoint.z),
						new Vector3(maxPoint.x, maxPoint.y, minPoint.z),
						new Vector3(minPoint.x, minPoint.y, maxPoint.z),
						new Vector3(maxPoint.x, minPoint.y, maxPoint.z),
						new Vector3(minPoint.x, maxPoint.y, maxPoint.z),
						new Vector3(maxPoint.x, maxPoint.y, maxPoint.z)};

		// Twelve index pairs, one per box edge. The first four lie in the min-z face, the next
		// four in the max-z face, and the last four join the two faces, for example (1, 5) running
		// along z.
		int[] index = {0, 1, 2, 3, 0, 2, 1, 3, 4, 5, 6, 7, 4, 6, 5, 7, 0, 4, 1, 5, 2, 6, 3, 7};
		
		for (int i = 0; i < index.Length; i += 2)
		{
			line3d(v[index[i]], v[index[i+1]], color); 
		}
	}

	//-------------------------------------------------------------------------
	// 3d 
	//-------------------------------------------------------------------------
	public void render3d()
	{
		// SetPass binds the material for the GL calls that follow. Both flushes draw with it and
		// then empty their queues, so each queued primitive is drawn by exactly one render3d call.
		mMaterial3d.SetPass(0);
		renderLines3d();
		renderQuads3d();
	}

	//-------------------------------------------------------------------------
	// Matrix
	//-------------------------------------------------------------------------
	public void setWorldMatrix(Matrix4x4 worldMatrix)
	{
		mWorldMatrix = worldMatrix;
	}

	//-------------------------------------------------------------------------
	// Helpers
	//-------------------------------------------------------------------------
	Vector3 createEzGuiPosition(Vector3 inPos)
	{
		// With a 1024x768 screen the halves are 512 and 384 and the factor is 384/384 = 1. Pixel
		// (0, 0) then becomes (-512, 384) and (512, 384) becomes (0, 0): the origin moves to the
		// screen centre and y is flipped.
		float scaleFactor = mOrthoHeight / mHalfHeight;

		Vector3 localPos = new Vector3(inPos.x, inPos.y, 0);

		// The matrix from setWorldMatrix is applied to the pixel position before the screen-centre
		// conversion; it stays identity until set and frameStart does not reset it.
		localPos	= mWorldMatrix.MultiplyPoint(localPos);
		localPos	= new Vector3((localPos.x - mHalfWidth) * scaleFactor, -(localPos.y - mHalfHeight) * scaleFactor, mCurrentZ);

		// Every call uses up one depth step, so each placed object gets a distinct z.
		mCurrentZ += kIncrementZ;
		
		return localPos;
	}

	//-------------------------------------------------------------------------
	// Helpers - 3d
	//-------------------------------------------------------------------------
	void renderLines3d()
	{	
		GL.Begin(GL.LINES);

		// The loop runs over the colour list, which has exactly one entry per line.
		for (int i = 0, n = mLineColors3d.Count; i < n; i++)
		{
			GL.Color(mLineColors3d[i]);
			GL.Vertex(mLinePoints3d[i * 2 + 0]);
			GL.Vertex(mLinePoints3d[i * 2 + 1]);
		}

		GL.End();

		mLinePoints3d.Clear();
		mLineColors3d.Clear();
	}

	//-------------------------------------------------------------------------

	void renderQuads3d()
	{
		GL.Begin(GL.QUADS);

		for (int i = 0, n = mQuadColors3d.Count; i < n; i++)
		{
			GL.Color(mQuadColors3d[i]);

			for (int j = 0; j < 4; j++)
			{
				GL.Vertex(mQuadPoints3d[i * 4 + j]);
			}
		}

		GL.End();

		mQuadPoints3d.Clear();
		mQuadColors3d.Clear();
	}

	//-------------------------------------------------------------------------

	void createMaterial3d()
	{
		// The material is built from inline shader source with alpha blending, depth writes on,
		// culling off and vertex colours bound through, which lets GL.Color tint each line and
		// quad.
		mMaterial3d = new Material("Shader \"Lines/Colored Blended 3D\" {" +
								   "SubShader { Pass {" +
								   "     Tags { \"Queue\" = \"Geometry+1\" \"RenderType\"=\"Transparent\"}" +
								   "    Blend SrcAlpha OneMinusSrcAlpha " +
								   "    ZWrite On Cull Off Fog { Mode Off } " +
								   "    BindChannels {" +
								   "    Bind \"vertex\", vertex Bind \"color\", color }" +
								   "} } }");

		mMaterial3d.color					= new Color (1.0f, 1.0f, 1.0f, 1.0f);

		// HideAndDontSave keeps the runtime material and its shader out of the hierarchy and stops
		// them from being saved or unloaded with scenes.
		mMaterial3d.hideFlags				= HideFlags.HideAndDontSave;
		mMaterial3d.shader.hideFlags		= HideFlags.HideAndDontSave;		
	}

	//-------------------------------------------------------------------------

	SimpleSprite getSprite()
	{
		SimpleSprite simpleSprite;

		// When the pool is empty, a new clone is made and parented under the root. Otherwise the
		// oldest free sprite (index 0) is moved to the used list and reactivated.
		if (mFreeSprites.Count == 0)
		{
			// This needs init() to have run first, because mSpriteResource and mRootObject are set
			// there.
			var gameObject = UnityEngine.Object.Instantiate(mSpriteResource) as GameObject;
			GrUnity.addChild(mRootObject, gameObject);

			simpleSprite = gameObject.GetComponent<SimpleSprite>();
			GrDebug.assert(simpleSprite != null);

			mUsedSprites.Add(simpleSprite);
		}
		else
		{
			simpleSprite = mFreeSprites[0];
			mUsedSprites.Add(simpleSprite);
			mFreeSprites.RemoveAt(0);

			simpleSprite.gameObject.active = true;
		}

		return simpleSprite;
	}

	//-------------------------------------------------------------------------

	SpriteText getSpriteText()
	{
		SpriteText spriteText;

		if (mFreeSpriteTexts.Count == 0)
		{
			var gameObject = UnityEngine.Object.Instantiate(mConsoleTextResource) as GameObject;
			GrUnity.addChild(mRootObject, gameObject);
			
			spriteText = gameObject.GetComponent<SpriteText>();
			GrDebug.assert(spriteText != null);

			mUsedSpriteTexts.Add(spriteText);
		}
		else
		{
			// Unlike getSprite, text objects are taken from the end of the free list, so removing
			// one shifts no other entries.
			spriteText = mFreeSpriteTexts[mFreeSpriteTexts.Count - 1];
			mUsedSpriteTexts.Add(spriteText);
			mFreeSpriteTexts.RemoveAt(mFreeSpriteTexts.Count - 1);

			spriteText.gameObject.active = true;
		}

		return spriteText;
	}

	//-------------------------------------------------------------------------
	// Private Data
	//-------------------------------------------------------------------------
	Matrix4x4			mWorldMatrix;

	GameObject			mRootObject;
	GameObject			mConsoleTextResource;
	GameObject			mSpriteResource;

	Material			mMaterial3d;

	List<SpriteText>	mUsedSpriteTexts;
	List<SpriteText>	mFreeSpriteTexts;

	List<SimpleSprite>	mUsedSprites;
	List<SimpleSprite>	mFreeSprites;

	Texture2D			mWhiteTexture;

	float				mHalfWidth;
	float				mHalfHeight;
	float				mOrthoHeight;

	/// <summary>
	/// These queues fill between render3d calls and are emptied by it.
	/// </summary>
	List<Vector3>		mLinePoints3d	= new List<Vector3>();
	List<Color>			mLineColors3d	= new List<Color>();
	List<Vector3>		mQuadPoints3d	= new List<Vector3>();
	List<Color>			mQuadColors3d	= new List<Color>();

	// Hack to ensure consistent ordering
	float mCurrentZ;
}
