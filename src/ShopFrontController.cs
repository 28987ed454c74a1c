/*
 * Shows the player's personal shop front, built from the first save slot. Start builds the save
 * path and hides the object when no file exists; _LoadPartially strips the key line, decrypts the
 * rest and hands the JSON text to the _ShowPersonalShop coroutine. That coroutine waits for game
 * data, deserializes a PlayerGlobals, sizes the storefront from the player's level, applies the
 * first shelf's style, then dresses the avatar. Sprite references cached in Awake and
 * _AdjustShopFront are used by the style and avatar setters, so those lookups must run first.
 */
using JsonFx.Json;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Steamworks;

public class ShopFrontController : MonoBehaviour
{
	private Transform _shopfront;
	private Transform _fixtures;
	private Transform _decoration;

	// Avatar grahpics
	private tk2dSpriteAnimator _animator;
	private tk2dSprite _sprite;
	private tk2dSprite _hair;
	private tk2dSprite _clothing;

	// World graphics
	private tk2dSlicedSprite _wallOutline;
	private tk2dTiledSprite _ground;
	private tk2dTiledSprite _topWall;
	private tk2dTiledSprite _floor;
	private tk2dTiledSprite _rightWall;
	private tk2dTiledSprite _leftWall;
	private tk2dTiledSprite _backWall;
	private tk2dTiledSprite _carpet;
	private tk2dSprite _frontMat;
	private tk2dTiledSprite _rightFence;
	private tk2dTiledSprite _leftFence;
	private tk2dSprite _leftProp;
	private tk2dSprite _rightProp;
	private tk2dSprite _leftDoor;
	private tk2dSprite _rightDoor;

	/// <summary>
	/// Clothing id shared by SetHair and SetClothing: SetHair stores the raw id, then SetClothing
	/// overwrites it with any trailing gender letter removed.
	/// </summary>
	private string _hackCloth;



	// Use this for initialization
	private void Awake()
	{
		// Child lookups cached once; each named child must exist, or later member access on the
		// null result throws.
		_shopfront = transform;
		_shopfront = _shopfront.Find("Shopfront");
		_fixtures = transform;
		_fixtures = _fixtures.Find("Fixtures");
		_decoration = transform;
		_decoration = _decoration.Find("Decoration");

		// The avatar rig carries the animator and body sprite itself, with hair and clothing as
		// named children.
		Transform rig = transform.Find("SelfGraphic");
		_animator = rig.GetComponent<tk2dSpriteAnimator>() as tk2dSpriteAnimator;
		_sprite = rig.GetComponent<tk2dSprite>() as tk2dSprite;
		_hair = rig.Find("Hair").GetComponent<tk2dSprite>() as tk2dSprite;
		_clothing = rig.Find("Clothing").GetComponent<tk2dSprite>() as tk2dSprite;
	}

	private void Start()
	{
		// Do not allow a personal shop if there is no save file
		int steamId = HelperGlobals.Instance.GetSteamIdInt();
		// Saves live under dataPath/SaveData/, in a per-Steam-ID subfolder when cloud storage is
		// enabled for the account; only slot 0 is checked.
		string filePath2 = string.Format("{0}/SaveData/", Application.dataPath);
		if (SteamRemoteStorage.IsCloudEnabledForAccount())
		{
			filePath2 = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
		}
		string theFile = string.Format("{0}{1}{2}", filePath2, "_SaveFile_", 0);
		if (File.Exists(theFile))
		{
			_LoadPartially(theFile);
		}
		else
		{
			// With no save there is nothing to show, so the personal shop is hidden.
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reads an encrypted save and starts the display coroutine; any exception, including a
	/// decrypted string that is empty, logs an error and hides the shop.
	/// </summary>
	private void _LoadPartially(string exeFile)
	{
		try
		{
			string line = string.Empty;
			string cryptedKey = string.Empty;
			int steamId = HelperGlobals.Instance.GetSteamIdInt();
			string filePath = string.Format("{0}/SaveData/", Application.dataPath);
			if (SteamRemoteStorage.IsCloudEnabledForAccount())
			{
				filePath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
			}

			// Grab the data for the selected save file
			StreamReader reader = new StreamReader(exeFile);
			cryptedKey = reader.ReadLine();
			// A missing or empty key line makes the file unusable, so it is deleted and no save
			// data is applied.
			if(cryptedKey == null || cryptedKey == string.Empty)
			{
				reader.Close();
				File.Delete(exeFile);
				return;
			}
			line = reader.ReadToEnd();
			// TrimStart treats the key as a character set, removing every leading character that
			// occurs anywhere in it, not just the key as a prefix.
			line = line.TrimStart(cryptedKey.ToCharArray());

			// First thing is I need to process the line to undo the encryption
			line = HelperGlobals.Instance.SimpleEncryptDecrypt(line);
			// Restores a leading brace when the decrypted text lacks one, so the JSON reader sees
			// an object.
			if(line[0] != '{')
			{
				line = "{" + line;
			}
			reader.Close();

			StartCoroutine(_ShowPersonalShop(line));
		}
		catch (Exception e)
		{
			HelperGlobals.Instance.SendMessage("Cannot load save file: " + e.Message, Constants.DebugType.Error);
			gameObject.SetActive(false);
		}
	}

	private IEnumerator _ShowPersonalShop(string data)
	{
		// Polls once per frame until game data is loaded, because SetHair looks up outfit data in
		// DataGlobals.
		while (!DataGlobals.Instance.IsDataLoaded())
		{
			yield return null;
		}

		try
		{
			PlayerGlobals loadData = JsonReader.Deserialize<PlayerGlobals>(data);
			// Order matters: geometry and style come first, then SetHair before SetClothing, since
			// both write _hackCloth and the later call's value is kept.
			_AdjustShopFront(loadData);
			SetSkin(loadData._characterData.skinId);
			SetHair(loadData._characterData.hairId, HelperGlobals.Instance.HexToColor(loadData._characterData.hairColorId), loadData._characterData.clothingId);
			SetClothing(loadData._characterData.clothingId);
		}
		catch (Exception e)
		{
			// On any failure the raw decrypted text is logged, an error is reported, and the
			// player sees an error dialog before the coroutine ends.
			Debug.Log("After:\n" + data);
			HelperGlobals.Instance.SendMessage(e.Message, Constants.DebugType.Error);
			GuiGlobals.Instance.ShowSimpleMessage("There was an error loading your file. Please contact support at [00ff00]support@shop-game.example[-]", true, null, null);
			yield break;
		}
	}

	private void _AdjustShopFront(PlayerGlobals loadedData)
	{
		// Width grows two units per level: level 10 gives 100, so the outline becomes 122 by 128,
		// the top wall 126 wide at height 116, and the side walls sit at x = ±53.
		int wallWidth = 80 + (loadedData._level * 2);
		int wallHeight = 120;

		Transform wall = _shopfront.Find("WallBase");
		_wallOutline = wall.GetComponent<tk2dSlicedSprite>() as tk2dSlicedSprite;
		_wallOutline.dimensions = new Vector2(wallWidth + 24 - 2, wallHeight + 8);

		_ground = _shopfront.Find("Ground").GetComponent<tk2dTiledSprite>() as tk2dTiledSprite;
		_ground.transform.localPosition = Vector3.zero;
		_ground.dimensions = new Vector2(wallWidth + 14, 160.0f);

		tk2dSlicedSprite glow = _shopfront.Find("Glow").GetComponent<tk2dSlicedSprite>() as tk2dSlicedSprite;
		// The glow is sized from the screen rather than the wall, at 1.2 times its width and 1.1
		// times its height.
		glow.dimensions = new Vector2(Screen.width * 1.2f, Screen.height * 1.1f);

		_topWall = wall.Find("TileTop").GetComponent<tk2dTiledSprite>() as tk2dTiledSprite;
		_topWall.dimensions = new Vector2(wallWidth + 24 + 2, 52.0f);
		_topWall.transform.localPosition = new Vector3(0, wallHeight - 4, 0);

		_floor = _shopfront.Find("Floor").GetComponent<tk2dTiledSprite>() as tk2dTiledSprite;
		_floor.dimensions = new Vector2(wallWidth + 14, 76.0f);

		_rightWall = wall.Find("TileRight").GetComponent<tk2dTiledSprite>() as tk2dTiledSprite;
		_rightWall.dimensions = new Vector2(6, wallHeight);
		_rightWall.transform.localPosition = new Vector3(wallWidth / 2f + 6 - 3, 0);

		_leftWall = wall.Find("TileLeft").GetComponent<tk2dTiledSprite>() as tk2dTiledSprite;
		_leftWall.dimensions = new Vector2(6, wallHeight);
		_leftWall.transform.localPosition = new Vector3(-wallWidth / 2f - 6 + 3, 0);

		_backWall = wall.Find("SlicedWall").GetComponent<tk2dTiledSprite>() as tk2dTiledSprite;
		_backWall.dimensions = new Vector2(wallWidth, wallHeight);

		_carpet = _decoration.Find("Carpet").GetComponent<tk2dTiledSprite>() as tk2dTiledSprite;
		_frontMat = _decoration.Find("Front Mat").GetComponent<tk2dSprite>() as tk2dSprite;

		_leftFence = wall.Find("LeftWall").GetComponent<tk2dTiledSprite>() as tk2dTiledSprite;
		// Each fence spans half the wall width minus 20 (30 at width 100) and keeps its own
		// height; its outline copies the same size.
		_leftFence.dimensions = new Vector2((wallWidth / 2f) - 20, _leftFence.dimensions.y);
		_leftFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _leftFence.dimensions;

		_rightFence = wall.Find("RightWall").GetComponent<tk2dTiledSprite>() as tk2dTiledSprite;
		_rightFence.dimensions = new Vector2((wallWidth / 2f) - 20, _rightFence.dimensions.y);
		_rightFence.transform.Find("Outline").GetComponent<tk2dSlicedSprite>().dimensions = _rightFence.dimensions;

		_leftProp = _decoration.Find("LeftProp").GetComponent<tk2dSprite>() as tk2dSprite;
		_rightProp = _decoration.Find("RightProp").GetComponent<tk2dSprite>() as tk2dSprite;
		_leftDoor = _decoration.Find("LeftDoor").GetComponent<tk2dSprite>() as tk2dSprite;
		_rightDoor = _decoration.Find("RightDoor").GetComponent<tk2dSprite>() as tk2dSprite;

		// Props sit at the outer end of each fence, at the fence x minus its width on the left and
		// plus it on the right, keeping their own y and z.
		_leftProp.transform.localPosition = new Vector3(_leftFence.transform.localPosition.x - _leftFence.dimensions.x, _leftProp.transform.localPosition.y, _leftProp.transform.localPosition.z);
		_rightProp.transform.localPosition = new Vector3(_rightFence.transform.localPosition.x + _rightFence.dimensions.x, _rightProp.transform.localPosition.y, _rightProp.transform.localPosition.z);

		// Only the first storefront carries the shop style; a save from before the first shop was
		// bought (the first dungeon's autosave) has none, and the front keeps the scene's look.
		if (loadedData._listWorldShelves.Count > 0 && _UpdateAllTheStyles(loadedData._listWorldShelves[0]))
		{
			// _UpdateAllTheStyles returns true on every path, so activation depends only on the
			// shelf list being non-empty.
			gameObject.SetActive(true);
		}
	}

	private bool _UpdateAllTheStyles(WorldDataObject worldObj)
	{
		// Copies the shelf's style fields; a null field leaves that part of the front as the scene
		// set it, except the carpet and front mat, which are hidden, and the two props, which fall
		// back to a fixed sprite name.
		WorldDataStyle wStyle = new WorldDataStyle(worldObj.Roof, worldObj.Floor, worldObj.Doors,
			worldObj.Wallpaper, worldObj.Carpet, worldObj.Front_Mat, worldObj.Fence,
			worldObj.Left_Decor, worldObj.Right_Decor);
		if (wStyle.Roof != null)
		{
			_topWall.SetSprite(_topWall.GetSpriteIdByName(wStyle.Roof));
		}
		if (wStyle.Floor != null)
		{
			_floor.SetSprite(_floor.GetSpriteIdByName(wStyle.Floor));
		}
		if (wStyle.Wallpaper != null)
		{
			_backWall.SetSprite(_backWall.GetSpriteIdByName(wStyle.Wallpaper));
		}
		if (wStyle.Fence != null)
		{
			_leftFence.SetSprite(_leftFence.GetSpriteIdByName(wStyle.Fence));
			_rightFence.SetSprite(_rightFence.GetSpriteIdByName(wStyle.Fence));
		}
		if (wStyle.Carpet != null)
		{
			_carpet.SetSprite(_carpet.GetSpriteIdByName(wStyle.Carpet));
			_carpet.gameObject.SetActive(true);
		}
		else
		{
			_carpet.gameObject.SetActive(false);
		}
		if (wStyle.Front_Mat != null)
		{
			_frontMat.SetSprite(_frontMat.GetSpriteIdByName(wStyle.Front_Mat));
			_frontMat.gameObject.SetActive(true);
		}
		else
		{
			_frontMat.gameObject.SetActive(false);
		}
		if (wStyle.Left_Decor != null)
		{
			_leftProp.SetSprite(_leftProp.GetSpriteIdByName(wStyle.Left_Decor));
		}
		else
		{
			_leftProp.SetSprite("Forest_prop000");
		}
		if (wStyle.Right_Decor != null)
		{
			_rightProp.SetSprite(_rightProp.GetSpriteIdByName(wStyle.Right_Decor));
		}
		else
		{
			_rightProp.SetSprite("Forest_prop000");
		}

		return true;
	}

	private void SetHair(string hairId, Color32 colorId, string hackCloth)
	{
		_hackCloth = hackCloth;
		_hair.SetSprite(_hair.GetSpriteIdByName(hairId));

		// Maps the clothing sprite name back to an outfit id; if that outfit hides hair, the hair
		// keeps its color but alpha 0 makes it invisible.
		string clothingId = DataGlobals.Instance.FindOutfitIdBySprite(_hackCloth);
		if (DataGlobals.Instance.GetDecorationData(clothingId).HideHair())
		{
			_hair.color = new Color32(colorId.r, colorId.g, colorId.b, 0);
		}
		else
		{
			_hair.color = new Color32(colorId.r, colorId.g, colorId.b, 255);
		}
	}

	protected void SetSkin(string skinId)
	{
		_sprite.SetSprite(_sprite.GetSpriteIdByName(skinId));
		// The animation clip name is derived from the skin id, so the body sprite and its
		// animation stay matched.
		string animClip = Constants.GetAnimatorByString(skinId);
		tk2dSpriteAnimationClip _clip = _animator.GetClipByName(animClip);
		_animator.Play(_clip);
	}

	private void SetClothing(string clothId)
	{
		_hackCloth = clothId;
		// Strips a trailing _F or _M from the stored id, so "Robe_F" becomes "Robe_", while the
		// sprite still uses the unmodified id; ids shorter than two characters throw here, and the
		// caller's catch reports it.
		if (_hackCloth[_hackCloth.Length - 2] == '_')
		{
			if (_hackCloth[_hackCloth.Length - 1] == 'F' || _hackCloth[_hackCloth.Length - 1] == 'M')
			{
				_hackCloth = _hackCloth.Remove(_hackCloth.Length - 1);
			}
		}
		_clothing.SetSprite(_clothing.GetSpriteIdByName(clothId));
	}

	// Update is called once per frame
	private void Update()
	{
	}

	private void OnEnable()
	{
	}
}
