/*
 * Moves, styles and animates the ball that rides a Dreamteck SplineFollower. Start resets the
 * state flags and picks a camera setup, and InitSkin and InitTail instantiate the visuals from the
 * skin and tail managers. Each physics step, FixedUpdate turns horizontal pointer drag into a
 * clamped sideways offset, moves the camera to half that offset, spins the sphere and pushes score
 * and progress to the UI. Speed lives in spline.followSpeed and is changed by LevelUp, the
 * Set*Speed methods, timed SpeedUp boosts, BreakMove and AccelMove, while the colour name in
 * sphere.tag picks which of four material sets the effect methods use. Jumps, death, revive and
 * camera zooms are DOTween sequences, and some are kept in fields so that a new call kills the one
 * still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Dreamteck.Splines;
using UnityEngine;

public class Player : MonoBehaviour
{
	public enum ScoreType { NONE, BALL, REDBALL, JUMP, GOALLINE, RANK, WORD}

	/// <summary>
	/// ball is what touch moves sideways, jumps bounce in local Y, and death shrinks back and
	/// hides; sphere is rotated for rolling, parents the skin instances, and its tag holds the
	/// current colour name; ballskin is the visual instance that is showing now.
	/// </summary>
	public GameObject ball;
	public GameObject sphere;
	public GameObject ballskin;
	private Camera mainCamera;
	public Camera baseCamera;
	public GameObject tail;
	private GameObject tailSkin;
	public float normalSpeed = 10;
	/// <summary>
	/// prevTouchPos is the last pointer x as a fraction of screen width (0 to 1); bPressed is true
	/// once a drag baseline exists, so the first held frame only records a position.
	/// </summary>
	private float prevTouchPos;
	private bool bPressed;

	/// <summary>
	/// Set true in Start and gates the camera background, city colour and vibration calls below.
	/// </summary>
	private bool isPlayer;

	private SkinType skinType;

	/// <summary>
	/// SpeedUp adds dashSpeed to followSpeed for dashDuration seconds, then subtracts it again.
	/// </summary>
	public float dashSpeed = 10;
	public float dashDuration = 1;

	/// <summary>
	/// targetSpeed is the speed AccelMove applies, and LevelUp only records it during a slow start;
	/// prevSpeed is saved by PauseMove and restored by ResumeMove.
	/// </summary>
	private float targetSpeed = 0;
	private float prevSpeed = 0;

	/// <summary>
	/// Follow speed per level, read at index level - 1; the first entry is the base speed, and the
	/// first and last entries bound the speed ratio in Jump.
	/// </summary>
	public float[] ballSpeed = new float[]{ 70, 80, 90, 100, 110 };

	/// <summary>
	/// LevelUp, SpeedUp, SetSpeed and BreakMove adjust this; the sphere rotation in FixedUpdate is
	/// computed from followSpeed instead.
	/// </summary>
	public float rollSpeed = 2;
	public float rollSpeedIncrement = 0.5f;

	/// <summary>
	/// Starts at 1 and only goes up through LevelUp; Track is always one less.
	/// </summary>
	private int level = 1;

    /// <summary>
    /// Whether FixedUpdate rotates the sphere; it comes from the skin info and is cleared by
    /// PauseMove and BreakMove.
    /// </summary>
    public bool useRollBall = true;
	/// <summary>
	/// While true, LevelUp only stores targetSpeed and SetNormalSpeed goes through AccelMove; Start
	/// sets it from the cohort and RoutineAccelMove clears it.
	/// </summary>
	private bool bSlowStart = true;

	/// <summary>
	/// Id of the last applied skin, which ResumeMove uses to look up useRollSphere again.
	/// </summary>
	private int skinId = 0;

	/// <summary>
	/// Each fx material group has a Red, Green, Yellow and Purple entry, filled from the skin info
	/// by InitSkin and chosen by sphere.tag in the effect methods.
	/// </summary>
	[HideInInspector]
	public Material fxGlowMaterialRed;
	[HideInInspector]
	public Material fxGlowMaterialGreen;
	[HideInInspector]
	public Material fxGlowMaterialYellow;
	public Material fxGlowMaterialPurple;
	[HideInInspector]
	public Material fxGlowParticleMaterialRed;
	[HideInInspector]
	public Material fxGlowParticleMaterialGreen;
	[HideInInspector]
	public Material fxGlowParticleMaterialYellow;
	public Material fxGlowParticleMaterialPurple;
	[HideInInspector]
	public Material fxSplashMaterialRed;
	[HideInInspector]
	public Material fxSplashMaterialGreen;
	[HideInInspector]
	public Material fxSplashMaterialYellow;
	public Material fxSplashMaterialPurple;

	/// <summary>
	/// Camera background per colour, applied by ChangeColor when isPlayer is set.
	/// </summary>
	[HideInInspector]
	public Color bgRed;
	[HideInInspector]
	public Color bgGreen;
	[HideInInspector]
	public Color bgYellow;
	[HideInInspector]
	public Color bgPurple;

	public int Level {
		get { return level; }
	}

	public int Track {
		get { return level - 1; }
	}


	[HideInInspector]
	public SplineFollower spline;

	public GameObject fxBallSplash;
	public GameObject fxPlayerGlow;
	public GameObject fxPlayerGlowParticle;
	public GameObject fxPlayerExplodeRing;
	public GameObject fxPlayerStageJump;
	public FxGainStar fxGainPoint;
	public GameObject fxWind;
	public GameObject fxSpark;
	public GameObject fxDash;
	public GameObject fxWindObj;
	public GameObject[] fxWindLevelObj;
	public GameObject fxSlowA;
	public GameObject fxSlowB;
	public GameObject fxSpeedParticle;
	public GameObject fxGameObjects;

	/// <summary>
	/// IsLive false makes FixedUpdate skip all work; IsInvincible makes FixedUpdate count
	/// invincibleDuration down.
	/// </summary>
	public bool IsJumping { get; set; }
	public bool IsLive { get; set; }
	public bool IsInvincible { get; set; }
	public bool UsedContinue { get; set; }
	public int ComboCount { get; set; }

	/// <summary>
	/// One point more than the combo, so a combo of 3 gives 4.
	/// </summary>
	public int BallScore {
		get { return ComboCount + 1; }
	}

	public int AvoidScore {
		get { return 1; }
	}

	/// <summary>
	/// Grows by the frame time on every active FixedUpdate; nothing in this class resets it.
	/// </summary>
	public float DashCoolTime { get; set; }

	/// <summary>
	/// Seconds left, set by the Invincible coroutine and decreased by FixedUpdate, so it does not
	/// tick while the game is paused or the player is dead.
	/// </summary>
	protected float invincibleDuration;
	/// <summary>
	/// Fallback half-width for GetRoadWidth when no map supplies a positive width.
	/// </summary>
	public const float RoadWidth = 1.8f;

	public int Rank { get; set; }

	/// <summary>
	/// sphere_white is faded in and out as a flash overlay; the four coloured spheres are the
	/// per-colour instances used only by Model skins.
	/// </summary>
	public GameObject sphere_white;
	public GameObject shadow;
	public GameObject sphere_red;
	public GameObject sphere_green;
	public GameObject sphere_yellow;
	public GameObject sphere_purple;

	public Material red;
	public Material blue;
	public Material green;
	public Material yellow;
	public Material purple;
	public Material white;

	/// <summary>
	/// awesomeCount is the current streak of quick contacts, and awesomeCountDelay is the seconds
	/// since the last one, grown in FixedUpdate.
	/// </summary>
	private int awesomeCount;
	private float awesomeCountDelay;

	[HideInInspector]
	public ScoreType scoreType;

	public GameObject newBg;

	private static int moreRewardsCount;

	public static bool istest;

	private static Player _instance;
	/// <summary>
	/// Lazy lookup: the first access searches the scene and caches the result; while no Player
	/// exists it returns null and searches again on the next access.
	/// </summary>
	public static Player Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(Player)) as Player;
			}
			return _instance;
		}
	}

	/// <summary>
	/// Pending revert sequences from SpeedUp, oldest first; each revert removes the head entry when
	/// it fires.
	/// </summary>
	private List <Sequence> speedupSeqList = new List<Sequence>();
	/// <summary>
	/// True for 0.1 s after each GainedBall call.
	/// </summary>
	public bool bGainedBall;
	public void Start() {
		// In UI dev mode nothing is set up, so spline and mainCamera stay unassigned and
		// FixedUpdate's camera code would have no camera.
		if (StageManager.Instance.devMode == DEVMODE.UI) return;
		
		dcUtil.Log("Player::Start");

		mainCamera = Camera.main;
		spline = GetComponent<SplineFollower>();
		var player = Player.Instance;

		spline.followSpeed = 0;

		IsLive = true;
		IsJumping = false;
		IsInvincible = false;
		UsedContinue = false;


		// With dontLoadMap, the flags and spline speed are reset but skins, camera placement, fog
		// and preload are skipped.
		if (GameInfo.Instance.dontLoadMap) return;
		// The animated camera and ball setup is used only for this cohort and only when the game
		// is not told to begin immediately.
		if (DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN" &&  GameController.bBeginImmediately == false) {
			SetCameraAsAnimationState();
			PlayBallAnimation();
			StageManager.Instance.ShowCrossPromoAndUIBtns();	
		}else {
			SetCameraAsNormal();
		}

		InitSkin();
		InitTail();

		// The start background is red, which matches the red instance being the visible one after
		// a Model skin is set up.
		Camera.main.backgroundColor = bgRed;

		isPlayer = true;

		// The tail stays hidden until Revive shows it.
		tail.SetActive(false);

		// Runs after the red background is set, so the green override wins.
		if (StageManager.Instance.devMode == DEVMODE.GREENBG) {
			Camera.main.backgroundColor = Color.green;	
		}

		ObjectManager.Instance.HideAll("FxPoint");

		// Preload waits 0.1 s before it spawns the pooled glow effects.
		StartCoroutine(Preload());

		if(DalmevanSauce.GetPlayerCohort() == "SLOW_MOTION_AT_START") {
			bSlowStart = true;
		}else {
			bSlowStart = false;
		}

		// Fog is turned on with a light grey colour and low exponential density every time Start
		// runs.
		RenderSettings.fog = true;
		ColorUtility.TryParseHtmlString("#DDDDDDFF", out Color fogColor);
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = 0.0017f;
	}

	/// <summary>
	/// In Material and SkinMeshAni skins the previous ballskin is destroyed and replaced. In Model
	/// skins it and the old coloured instances are destroyed, four new ones are created and the red
	/// one is used.
	/// </summary>
	public void InitSkin() {
		// Without a skin manager every material, colour and skin field keeps its inspector value.
		if (SkinManager.Instance == null) return;

		// Slots 1 to 4 of the skin info map in order to red, green, yellow and purple across all
		// the material and colour groups.
		red = SkinManager.Instance.curSkinInfo.mat1;
		green = SkinManager.Instance.curSkinInfo.mat2;
		yellow = SkinManager.Instance.curSkinInfo.mat3;
		purple = SkinManager.Instance.curSkinInfo.mat4;

		bgRed = SkinManager.Instance.curSkinInfo.bgColor1;
		bgGreen = SkinManager.Instance.curSkinInfo.bgColor2;
		bgYellow = SkinManager.Instance.curSkinInfo.bgColor3;
		bgPurple = SkinManager.Instance.curSkinInfo.bgColor4;
		// Only this overload forces green backgrounds; InitSkin(int) does not.
		if (StageManager.Instance.devMode == DEVMODE.GREENBG) {
			bgRed = Color.green;
			bgGreen = Color.green;
			bgYellow = Color.green;
			bgPurple = Color.green;
		}

		fxGlowMaterialRed = SkinManager.Instance.curSkinInfo.fxGlowMaterial1;
		fxGlowMaterialGreen = SkinManager.Instance.curSkinInfo.fxGlowMaterial2;
		fxGlowMaterialYellow = SkinManager.Instance.curSkinInfo.fxGlowMaterial3;
		fxGlowMaterialPurple = SkinManager.Instance.curSkinInfo.fxGlowMaterial4;

		fxGlowParticleMaterialRed = SkinManager.Instance.curSkinInfo.fxGlowParticleMaterial1;
		fxGlowParticleMaterialGreen = SkinManager.Instance.curSkinInfo.fxGlowParticleMaterial2;
		fxGlowParticleMaterialYellow = SkinManager.Instance.curSkinInfo.fxGlowParticleMaterial3;
		fxGlowParticleMaterialPurple = SkinManager.Instance.curSkinInfo.fxGlowParticleMaterial4;

		fxSplashMaterialRed = SkinManager.Instance.curSkinInfo.fxSplashMat1;
		fxSplashMaterialGreen = SkinManager.Instance.curSkinInfo.fxSplashMat2;
		fxSplashMaterialYellow = SkinManager.Instance.curSkinInfo.fxSplashMat3;
		fxSplashMaterialPurple = SkinManager.Instance.curSkinInfo.fxSplashMat4;

        useRollBall = SkinManager.Instance.curSkinInfo.useRollSphere;

        skinType = SkinManager.Instance.curSkinInfo.skinType;
		// Each skin type needs a different later handling in ChangeColor: Material recolours one
		// mesh, Model swaps between four instances, SkinMeshAni recolours every skinned mesh.
		if (SkinType.Material == skinType) {
			if(ballskin != null) {
				Destroy(ballskin.gameObject);
			}
			ballskin = Instantiate(SkinManager.Instance.curSkinInfo.playerBall, sphere.transform);
		} else if (SkinType.Model == skinType) {
			if(ballskin != null) {
				Destroy(ballskin.gameObject);
			}
			// The old coloured instances are destroyed first so that repeated calls do not leave
			// extra spheres under the parent.
			foreach (GameObject old in new[] { sphere_red, sphere_green, sphere_yellow, sphere_purple }) {
				if (old != null)
					Destroy(old);
			}
			sphere_red = Instantiate(SkinManager.Instance.curSkinInfo.playerBall, sphere.transform);
			sphere_green = Instantiate(SkinManager.Instance.curSkinInfo.playerBall_Green, sphere.transform);
			sphere_yellow = Instantiate(SkinManager.Instance.curSkinInfo.playerBall_Yellow, sphere.transform);
			sphere_purple = Instantiate(SkinManager.Instance.curSkinInfo.playerBall_Purple, sphere.transform);
			// Red starts visible and the others start hidden, which ChangeColor later switches.
			ballskin = sphere_red;
			sphere_green.SetActive(false);
			sphere_yellow.SetActive(false);
			sphere_purple.SetActive(false);
		} else if (SkinType.SkinMeshAni == skinType) {
			if(ballskin != null) {
				Destroy(ballskin.gameObject);
			}
			ballskin = Instantiate(SkinManager.Instance.curSkinInfo.playerBall, sphere.transform);
		}

		skinId = SkinManager.Instance.skinId;
	}

	public void InitTail(){
		if (TailManager.Instance == null) return;

		// Any previous tail instance is destroyed so only one tail skin stays under the tail
		// object.
		if (tailSkin != null) {
			Destroy(tailSkin);
		}
		tailSkin = Instantiate(TailManager.Instance.curInfo.tail, tail.transform);
	}

	/// <summary>
	/// Same steps as InitSkin() but reads the skin with the given id and has no green background
	/// override; an unknown id returns before any field changes.
	/// </summary>
	public void InitSkin(int skinId) {
		if (SkinManager.Instance == null) return;

		SkinInfo skin = SkinManager.Instance.GetSkinInfo(skinId);
		if (skin == null) return;

		red = skin.mat1;
		green = skin.mat2;
		yellow = skin.mat3;
		purple = skin.mat4;

		bgRed = skin.bgColor1;
		bgGreen = skin.bgColor2;
		bgYellow = skin.bgColor3;
		bgPurple = skin.bgColor4;

		fxGlowMaterialRed = skin.fxGlowMaterial1;
		fxGlowMaterialGreen = skin.fxGlowMaterial2;
		fxGlowMaterialYellow = skin.fxGlowMaterial3;
		fxGlowMaterialPurple = skin.fxGlowMaterial4;

		fxGlowParticleMaterialRed = skin.fxGlowParticleMaterial1;
		fxGlowParticleMaterialGreen = skin.fxGlowParticleMaterial2;
		fxGlowParticleMaterialYellow = skin.fxGlowParticleMaterial3;
		fxGlowParticleMaterialPurple = skin.fxGlowParticleMaterial4;

		fxSplashMaterialRed = skin.fxSplashMat1;
		fxSplashMaterialGreen = skin.fxSplashMat2;
		fxSplashMaterialYellow = skin.fxSplashMat3;
		fxSplashMaterialPurple = skin.fxSplashMat4;

        useRollBall = skin.useRollSphere;

        skinType = skin.skinType;
		if (SkinType.Material == skinType) {
			if(ballskin != null) {
				Destroy(ballskin.gameObject);
			}
			ballskin = Instantiate(skin.playerBall, sphere.transform);
		} else if (SkinType.Model == skinType) {
			if(ballskin != null) {
				Destroy(ballskin.gameObject);
			}
			foreach (GameObject old in new[] { sphere_red, sphere_green, sphere_yellow, sphere_purple }) {
				if (old != null)
					Destroy(old);
			}
			sphere_red = Instantiate(skin.playerBall, sphere.transform);
			sphere_green = Instantiate(skin.playerBall_Green, sphere.transform);
			sphere_yellow = Instantiate(skin.playerBall_Yellow, sphere.transform);
			sphere_purple = Instantiate(skin.playerBall_Purple, sphere.transform);
			ballskin = sphere_red;
			sphere_green.SetActive(false);
			sphere_yellow.SetActive(false);
			sphere_purple.SetActive(false);
		} else if (SkinType.SkinMeshAni == skinType) {
			if(ballskin != null) {
				Destroy(ballskin.gameObject);
			}
			ballskin = Instantiate(skin.playerBall, sphere.transform);
		}
		// Stored so that ResumeMove reads useRollSphere from this same skin.
		this.skinId = skinId;
	}

	/// <summary>
	/// Only ladder mode changes speed, using the level from before the increment: at level 2 the
	/// index is 1, so followSpeed becomes 80 with the default table and level then becomes 3. Past
	/// the end of the table the speed stays where it is, and level still grows.
	/// </summary>
	public void LevelUp(){
		if (GameLogic.gameMode == GameMode.LADDERGAME) {
			int speedIndex = level - 1;
			if (speedIndex < ballSpeed.Length) {
				// During a slow start the speed is only remembered for AccelMove and the roll
				// speed is not raised.
				if (bSlowStart) {
					targetSpeed = ballSpeed [speedIndex];
				} else {
					spline.followSpeed = ballSpeed [speedIndex];
					rollSpeed += rollSpeedIncrement;
				}
			}
		}

		level++;
	}

	void FixedUpdate () {
		if (!GameController.Instance.IsPlaying()) {
			return;
		}
		
		if (!ball.activeSelf) {
			return;
		}
		if (!IsLive) {
			return;
		}

		// Time.deltaTime inside FixedUpdate returns the fixed step, so the countdown runs in
		// physics steps.
		if (IsInvincible) {
			invincibleDuration -= Time.deltaTime;
		}

        // Pointer x as a fraction of screen width, so drag amounts do not depend on resolution
        // until they are scaled back below.
        var touchPosX = Input.mousePosition.x / Screen.width;

        if (Input.GetMouseButtonDown(0))
        {
            prevTouchPos = touchPosX;
            bPressed = true;
        } else if (Input.GetMouseButton (0)) {
			if (bPressed) {
				
				// The fraction change is turned back into pixels, then scaled by step time and
				// 3.5: on a 1080-pixel screen a 0.1 drag gives 108 px, times 0.02 s gives 2.16,
				// times 3.5 gives about 7.56 units.
				var diff = (touchPosX - prevTouchPos) * Screen.width * Time.deltaTime;
                diff *= 3.5f;

                prevTouchPos = touchPosX;

				var roadWidth = MonoSingleton<GameLogic>.Instance.GetRoadWidth();
				var curPos = ball.transform.localPosition.x;
				// The move is clamped so the ball stays within plus or minus the road half-width:
				// at x 1.0 with width 1.8, a 7.56 move is cut to 0.8 and the ball stops at 1.8.
				if (curPos + diff < -roadWidth) {
					diff = -roadWidth - curPos;
				} else if(curPos + diff > roadWidth) {
					diff = roadWidth - curPos;
				}
				
				// The move is along the ball's own x axis, so it follows the spline's turn.
				ball.transform.Translate(diff, 0, 0, Space.Self);
			}else {
                prevTouchPos = touchPosX;
                bPressed = true;
            }
        } else if(Input.GetMouseButtonUp(0)){
            bPressed = false;
        } else {
			bPressed = false;
		}

		awesomeCountDelay += Time.deltaTime;

		// camera
		Vector3 camPos = mainCamera.transform.localPosition;
		// The camera follows at half the ball's sideways offset, which keeps the ball off centre
		// when it is near the road edges.
		camPos.x = ball.transform.localPosition.x / 2;
		mainCamera.transform.localPosition = camPos;

		if (useRollBall) {
			// Rotation grows with speed: at followSpeed 100 the sphere turns 4 degrees per fixed
			// step.
			float rotateSpeed = -spline.followSpeed * 0.04f;
			sphere.transform.Rotate(Vector3.left, rotateSpeed);
		}

		MonoSingleton<UI>.Instance.ingame.UpdatePoint((int)MonoSingleton<GameInfo>.Instance.Score);

		DashCoolTime += Time.deltaTime;

		// Called every active step, after input and camera, so success checks see this step's ball
		// position.
		MonoSingleton<GameLogic>.Instance.CheckSuccess();

		if (GameLogic.gameMode == GameMode.LADDERGAME) {
			// The minimap is updated only once the player is past the first level.
			if (Track > 0) {
				MonoSingleton<UI>.Instance.ingame.minimap.UpdateMiniMap();
			}
		}else if(GameLogic.gameMode == GameMode.STAGEMODE) {
			MonoSingleton<StageModeManager>.Instance.UpdateProgress();
		}
	}

	public void StartShowWind(){
		// Started by name so StopShowWind can stop it by the same name.
		StartCoroutine("ShowWind");
	}

	public void StopShowWind(){
		StopCoroutine("ShowWind");
	}

	/// <summary>
	/// Every 6 s a wind effect is spawned at the player's pose and destroyed after 2 s, until
	/// StopShowWind stops the loop.
	/// </summary>
	IEnumerator ShowWind(){
		while (true) {
			GameObject fx = Instantiate(fxWind);
			fx.transform.position = transform.position;
			fx.transform.rotation = transform.rotation;
			Destroy(fx, 2f);
			yield return new WaitForSeconds(6);
		}
	}

	void ShowWindFx(){
		fxWindObj.SetActive(true);
		fxWindLevelObj[0].SetActive(true);
		// Tier is Level - 2, clamped at 0: level 3 gives tier 1 (speed 15, rate 10, length 30),
		// and level 6 or above uses the default case. Only the first element of fxWindLevelObj is
		// configured.
		int windTier = this.Level - 2;
		if(windTier < 0){
			windTier = 0;
		}
		dcUtil.Log(windTier.ToString());
		switch (windTier) {
		case 0:
			fxWindLevelObj[0].GetComponent<ParticleSystem>().startSpeed = 15;
			fxWindLevelObj[0].GetComponent<ParticleSystem>().emissionRate = 5;
			fxWindLevelObj[0].GetComponent<ParticleSystemRenderer>().lengthScale = 20;
			break;
		case 1:
			fxWindLevelObj[0].GetComponent<ParticleSystem>().startSpeed = 15;
			fxWindLevelObj[0].GetComponent<ParticleSystem>().emissionRate = 10;
			fxWindLevelObj[0].GetComponent<ParticleSystemRenderer>().lengthScale = 30;
			break;
		case 2:
			fxWindLevelObj[0].GetComponent<ParticleSystem>().startSpeed = 20;
			fxWindLevelObj[0].GetComponent<ParticleSystem>().emissionRate = 15;
			fxWindLevelObj[0].GetComponent<ParticleSystemRenderer>().lengthScale = 50;
			break;
		case 3:
			fxWindLevelObj[0].GetComponent<ParticleSystem>().startSpeed = 30;
			fxWindLevelObj[0].GetComponent<ParticleSystem>().emissionRate = 25;
			fxWindLevelObj[0].GetComponent<ParticleSystemRenderer>().lengthScale = 70;
			break;
		default:
			fxWindLevelObj[0].GetComponent<ParticleSystem>().startSpeed = 40;
			fxWindLevelObj[0].GetComponent<ParticleSystem>().emissionRate = 30;
			fxWindLevelObj[0].GetComponent<ParticleSystemRenderer>().lengthScale = 90;
			break;
		}
	}

	void HideWindFx(){
		fxWindObj.SetActive(false);
	}

	public void SetNormalSpeed(){
		// During a slow start the base speed is reached through AccelMove's slow-motion routine
		// instead of being set at once.
		if (bSlowStart) {
			AccelMove (ballSpeed[0]);
		} else {
			spline.followSpeed = ballSpeed[0];
		}
	}

	public void SetCurrentSpeed(){
		// The index is clamped to the last table entry: level 7 gives index 6, which is clamped to
		// 4, or 110 with the default table.
		int id = this.Level - 1;
		if(id >= ballSpeed.Length){
			id = ballSpeed.Length - 1;
		}
		spline.followSpeed = ballSpeed [id];
		MyDebug.Log("dev--Player--SetCurrentSpeed--"+spline.followSpeed);
	}

	public void SetSpeed(int speed){
		MyDebug.Log("dev--Player--SetSpeed--"+speed);
		// rollSpeed is scaled by the ratio of the new speed to the base speed, with float division
		// because ballSpeed is float: speed 140 with base 70 and rollSpeed 2 gives 4. The factor
		// applies to the current rollSpeed, so repeated calls compound.
		this.rollSpeed = speed / ballSpeed[0] * this.rollSpeed;
		spline.followSpeed = speed;
		dcUtil.Log(string.Format("SetSpeed = {0}", speed));
	}

	public void SpeedUp(){
		dcUtil.Log("SpeedUp");
		// Boosts stack: each call adds dashSpeed now and queues its own revert after dashDuration,
		// so two quick calls at base 70 with dashSpeed 10 give 90, then 80, then 70.
		spline.followSpeed += dashSpeed;
		rollSpeed += rollSpeedIncrement;
		Sequence seq = DOTween.Sequence().AppendInterval(dashDuration).AppendCallback(()=>{
			spline.followSpeed -= dashSpeed;
			rollSpeed -= rollSpeedIncrement;
			// The revert removes the list's first entry, the oldest queued revert.
			speedupSeqList.RemoveAt(0);
			});
		speedupSeqList.Add(seq);
		MyDebug.Log("dev--Player--SpeedUp--"+rollSpeed+"followSpeed=="+spline.followSpeed);
	}

	public void ClearSpeedUpSeq(){
		// Killed reverts never run, so any boost already added stays in followSpeed until the
		// caller sets the speed itself, as RoutineBreakMove does.
		foreach(var Seq in speedupSeqList)
			Seq.Kill();
		speedupSeqList.Clear();
	}

	/// <summary>
	/// Only Jump stores its sequence here; the stage jumps kill it but keep their own sequence
	/// unstored.
	/// </summary>
	private Sequence seqJump;
	public void Jump(){
		if(seqJump != null){
			seqJump.Kill();
			seqJump = null;
		}
		IsJumping = true;
		shadow.SetActive(false);

		float slowSpeedDuration = 0.15f;
		float fastSpeedDuration = 0.05f;
		// The jump gets shorter as speed rises: at base speed the ratio is 1, at the top table
		// speed 0.4, and at 90 with the default table 1 - 0.5 * 0.6 = 0.7, giving a slow phase of
		// 0.105 s and a fast phase of 0.035 s.
		float ratio = 1.0f - (spline.followSpeed - ballSpeed [0]) / (ballSpeed [ballSpeed.Length - 1] - ballSpeed [0]) * 0.6f;
		slowSpeedDuration *= ratio;
		fastSpeedDuration *= ratio;
		// Y is reset to 0 first so a jump that was killed mid-air does not leave the ball raised
		// before the new one starts.
		ball.transform.localPosition = new Vector3(ball.transform.localPosition.x, 0, ball.transform.localPosition.z);
		// One 1.5-unit hop with the shadow shown again at its peak, then two small 0.5-unit
		// bounces; IsJumping clears only when the last bounce ends.
		seqJump = DOTween.Sequence()
			.Append(ball.transform.DOLocalMoveY(1.5f, slowSpeedDuration).SetEase(Ease.Unset))
			.AppendCallback(()=>shadow.SetActive(true))
			.Append(ball.transform.DOLocalMoveY(0, slowSpeedDuration).SetEase(Ease.Unset))
			.Append(ball.transform.DOLocalMoveY(0.5f, fastSpeedDuration).SetEase(Ease.Unset))
			.Append(ball.transform.DOLocalMoveY(0, fastSpeedDuration).SetEase(Ease.Unset))
			.Append(ball.transform.DOLocalMoveY(0.5f, fastSpeedDuration).SetEase(Ease.Unset))
			.Append(ball.transform.DOLocalMoveY(0, fastSpeedDuration).SetEase(Ease.Unset))
			.AppendCallback(()=> IsJumping = false);
	}

	/// <summary>
	/// Stage jumps currently use the version with slow motion and camera effects.
	/// </summary>
	public void StageJump()
	{
		StageJumpBetter();
	}

	/// <summary>
	/// Kills any plain jump, arcs the player root over 1 s to the world start of the spline at
	/// height 50, then restarts following from 0, refreshes the minimap, spawns a ring and
	/// vibrates, and ends with two shrinking bounces before IsJumping clears and the track is
	/// shown.
	/// </summary>
	public void StageJumpOriginal()
	{
		if(seqJump != null){
			seqJump.Kill();
			seqJump = null;
		}
		IsJumping = true;

		shadow.SetActive(false);

		float slowSpeedDuration = 0.1f;

		dcUtil.PlaySound(MonoSingleton<SoundFx>.Instance.jumpRed);
		DOTween.Sequence()
			.Append(Instance.transform.DOJump(Instance.spline.computer.GetPoint(0,SplineComputer.Space.World).position,50,1,1f,false).SetEase(Ease.InOutQuad))
			.AppendCallback(()=>{
				Instance.spline.Restart(0);
				Instance.spline.autoFollow = true;
				shadow.SetActive(true);

				Map map = Instance.spline.computer.GetComponent<Map>();
				if(map)
					map.SetMiniMap();

				var explodeRing = Instantiate(fxPlayerExplodeRing,transform);
				explodeRing.transform.localPosition = new Vector3(ball.transform.localPosition.x,0.1f,0);
				explodeRing.transform.localRotation = Quaternion.Euler(new Vector3(180,0,180));
				Destroy(explodeRing,2);
				if(isPlayer)
					dcUtil.Vibrate(VibrateLevel.Heavy);
			})
			.Append(Instance.ball.transform.DOLocalMoveY(2, slowSpeedDuration).SetEase(Ease.Unset))
			.Append(Instance.ball.transform.DOLocalMoveY(0, slowSpeedDuration).SetEase(Ease.Unset))
			.Append(Instance.ball.transform.DOLocalMoveY(1.5f, slowSpeedDuration*.5f).SetEase(Ease.Unset))
			.Append(Instance.ball.transform.DOLocalMoveY(0, slowSpeedDuration*.5f).SetEase(Ease.Unset))
			.AppendCallback (()=> {
				IsJumping = false;
			MonoSingleton<UI>.Instance.ingame.ShowTrack();
			});
	}

	/// <summary>
	/// Same flow as StageJumpOriginal plus camera effects, with time scale 0.85 until the final
	/// callback; because tweens run on scaled time, the 1.3 s of tweens take about 1.53 s of real
	/// time.
	/// </summary>
	public void StageJumpBetter()
	{
		if(seqJump != null){
			seqJump.Kill();
			seqJump = null;
		}
		// Time scale returns to 1 only in the final callback, so killing this sequence first would
		// leave the game at 0.85.
		Time.timeScale = 0.85f;
		IsJumping = true;

		shadow.SetActive(false);

		float slowSpeedDuration = 0.1f;

		dcUtil.PlaySound(MonoSingleton<SoundFx>.Instance.jumpRed);

		StageJumpFx ();

		DOTween.Sequence()
			.Append(Instance.transform.DOJump(Instance.spline.computer.GetPoint(0,SplineComputer.Space.World).position,50,1,1f,false).SetEase(Ease.InOutQuad))
			.AppendCallback(()=>{
			Instance.spline.Restart(0);
			Instance.spline.autoFollow = true;
			shadow.SetActive(true);

			Map map = Instance.spline.computer.GetComponent<Map>();
			if(map)
				map.SetMiniMap();

			var explodeRing = Instantiate(fxPlayerExplodeRing,transform);
			explodeRing.transform.localPosition = new Vector3(ball.transform.localPosition.x,0.1f,0);
			explodeRing.transform.localRotation = Quaternion.Euler(new Vector3(180,0,180));
			Destroy(explodeRing,2);
			if(isPlayer)
				dcUtil.Vibrate(VibrateLevel.Heavy);
		})
			.Append(Instance.ball.transform.DOLocalMoveY(2, slowSpeedDuration).SetEase(Ease.Unset))
			.Append(Instance.ball.transform.DOLocalMoveY(0, slowSpeedDuration).SetEase(Ease.Unset))
			.Append(Instance.ball.transform.DOLocalMoveY(1.5f, slowSpeedDuration*.5f).SetEase(Ease.Unset))
			.Append(Instance.ball.transform.DOLocalMoveY(0, slowSpeedDuration*.5f).SetEase(Ease.Unset))
			.AppendCallback (()=> {
			IsJumping = false;
			MonoSingleton<UI>.Instance.ingame.ShowTrack();
			Time.timeScale = 1f;
		});
	}

	/// <summary>
	/// Runs exactly the same steps as StageJumpBetter.
	/// </summary>
	public void StageJumpBetterNStrongColor()
	{
		if(seqJump != null){
			seqJump.Kill();
			seqJump = null;
		}
		Time.timeScale = 0.85f;
		IsJumping = true;

		shadow.SetActive(false);

		float slowSpeedDuration = 0.1f;

		dcUtil.PlaySound(MonoSingleton<SoundFx>.Instance.jumpRed);

		StageJumpFx ();

		DOTween.Sequence()
			.Append(Instance.transform.DOJump(Instance.spline.computer.GetPoint(0,SplineComputer.Space.World).position,50,1,1f,false).SetEase(Ease.InOutQuad))
			.AppendCallback(()=>{
			Instance.spline.Restart(0);
			Instance.spline.autoFollow = true;
			shadow.SetActive(true);

			Map map = Instance.spline.computer.GetComponent<Map>();
			if(map)
				map.SetMiniMap();

			var explodeRing = Instantiate(fxPlayerExplodeRing,transform);
			explodeRing.transform.localPosition = new Vector3(ball.transform.localPosition.x,0.1f,0);
			explodeRing.transform.localRotation = Quaternion.Euler(new Vector3(180,0,180));
			Destroy(explodeRing,2);
			if(isPlayer)
				dcUtil.Vibrate(VibrateLevel.Heavy);
		})
			.Append(Instance.ball.transform.DOLocalMoveY(2, slowSpeedDuration).SetEase(Ease.Unset))
			.Append(Instance.ball.transform.DOLocalMoveY(0, slowSpeedDuration).SetEase(Ease.Unset))
			.Append(Instance.ball.transform.DOLocalMoveY(1.5f, slowSpeedDuration*.5f).SetEase(Ease.Unset))
			.Append(Instance.ball.transform.DOLocalMoveY(0, slowSpeedDuration*.5f).SetEase(Ease.Unset))
			.AppendCallback (()=> {
			IsJumping = false;
			MonoSingleton<UI>.Instance.ingame.ShowTrack();
			Time.timeScale = 1f;
		});
	}

	/// <summary>
	/// Shared by all instances so that StageJumpFx and both zoom methods can kill each other's
	/// camera tweens before they start new ones.
	/// </summary>
	private static Sequence seqFov;
	private static Sequence seqMoveY;
	private static Sequence seqMoveZ;
	public void StageJumpFx(){
		if (seqFov != null) {
			seqFov.Kill();
			seqFov = null;
		}
		if (seqMoveY != null) {
			seqMoveY.Kill();
			seqMoveY = null;
		}
		if (seqMoveZ != null) {
			seqMoveZ.Kill();
			seqMoveZ = null;
		}

		var windFx = Instantiate(fxWind);
		windFx.transform.position = transform.position;
		windFx.transform.rotation = transform.rotation;
		Destroy(windFx,2);

		float duDisplay = 0.5f;
		float duHide = 1f;
		seqFov = DOTween.Sequence()
			.Append(Camera.main.DOFieldOfView(90,duDisplay))
			.Append(Camera.main.DOFieldOfView(60,duHide));

		seqMoveY = DOTween.Sequence()
			.Append(Camera.main.transform.DOLocalMoveY(2.5f,duDisplay))
			.Append(Camera.main.transform.DOLocalMoveY(3.21f,duHide));

		seqMoveZ = DOTween.Sequence()
			.Append(Camera.main.transform.DOLocalMoveZ(-9,duDisplay))
			.Append(Camera.main.transform.DOLocalMoveZ(-11f,duHide));

		// The 15-degree tilt is not stored, so a later call cannot kill it, and overlapping calls
		// add their tilts through the blendable rotation.
		DOTween.Sequence()
			.Append(Camera.main.transform.DOBlendableLocalRotateBy(new Vector3(15,0,0),duDisplay))
			.Append(Camera.main.transform.DOBlendableLocalRotateBy(new Vector3(-15,0,0),duHide));
	}

	public void ChangeColor(string colorName){
		// The awesome streak resets only when the colour actually changes; the tag is compared
		// before it is overwritten below.
		if(!sphere.CompareTag(colorName)){
			awesomeCount = 0;
			awesomeCountDelay = 0f;
		}

		// Minimap and city colour are updated even for an unrecognised name, while the skin and
		// tag stay unchanged.
		MonoSingleton<UI>.Instance.ingame.minimap.SetColor(colorName);
		if(isPlayer){
			StageManager.Instance.ChangeCityColor(colorName);
		}

		if (SkinType.Material == skinType) {
			if (colorName == "Red") {
				// Properties are copied into the renderer's own material instance, so the shared
				// skin material is left as it is.
				ballskin.GetComponent<MeshRenderer> ().material.CopyPropertiesFromMaterial (red);
				sphere.tag = colorName;
				if (isPlayer)
					Camera.main.backgroundColor = bgRed;
			} else if (colorName == "Yellow") {
				ballskin.GetComponent<MeshRenderer> ().material.CopyPropertiesFromMaterial (yellow);
				sphere.tag = colorName;
				if (isPlayer)
					Camera.main.backgroundColor = bgYellow;
			} else if (colorName == "Green") {
				ballskin.GetComponent<MeshRenderer> ().material.CopyPropertiesFromMaterial (green);
				sphere.tag = colorName;
				if (isPlayer)
					Camera.main.backgroundColor = bgGreen;
			} else if (colorName == "Purple") {
				ballskin.GetComponent<MeshRenderer> ().material.CopyPropertiesFromMaterial (purple);
				sphere.tag = colorName;
				if (isPlayer)
					Camera.main.backgroundColor = bgPurple;
			}
		} else if (SkinType.Model == skinType) {
			// Model skins switch which instance is active and repoint ballskin, so later code such
			// as Invincible and StopSkinAnimation works on the visible sphere.
			if (colorName == "Red") {
				sphere_red.SetActive (true);
				sphere_green.SetActive (false);
				sphere_yellow.SetActive (false);
				sphere_purple.SetActive (false);
				ballskin = sphere_red;
				ballskin.GetComponent<MeshRenderer> ().enabled = true;
				sphere.tag = colorName;
				if (isPlayer)
					Camera.main.backgroundColor = bgRed;
			} else if (colorName == "Yellow") {
				sphere_red.SetActive (false);
				sphere_green.SetActive (false);
				sphere_yellow.SetActive (true);
				sphere_purple.SetActive (false);
				ballskin = sphere_yellow;
				ballskin.GetComponent<MeshRenderer> ().enabled = true;
				sphere.tag = colorName;
				if (isPlayer)
					Camera.main.backgroundColor = bgYellow;
			} else if (colorName == "Green") {
				sphere_red.SetActive (false);
				sphere_green.SetActive (true);
				sphere_yellow.SetActive (false);
				sphere_purple.SetActive (false);
				ballskin = sphere_green;
				ballskin.GetComponent<MeshRenderer> ().enabled = true;
				sphere.tag = colorName;
				if (isPlayer)
					Camera.main.backgroundColor = bgGreen;
			} else if (colorName == "Purple") {
				sphere_red.SetActive (false);
				sphere_green.SetActive (false);
				sphere_yellow.SetActive (false);
				sphere_purple.SetActive (true);
				ballskin = sphere_purple;
				ballskin.GetComponent<MeshRenderer> ().enabled = true;
				sphere.tag = colorName;
				if (isPlayer)
					Camera.main.backgroundColor = bgPurple;
			}
		} else if (SkinType.SkinMeshAni == skinType) {
			// Every skinned mesh in the skin is recoloured; the tag and background are set again
			// for each mesh, with the same values.
			SkinnedMeshRenderer[] meshes = ballskin.GetComponentsInChildren<SkinnedMeshRenderer> ();
			foreach (SkinnedMeshRenderer mesh in meshes) {
				if (mesh != null) {
					if (colorName == "Red") {
						mesh.material.CopyPropertiesFromMaterial (red);
						sphere.tag = colorName;
						if (isPlayer)
							Camera.main.backgroundColor = bgRed;
					} else if (colorName == "Yellow") {
						mesh.material.CopyPropertiesFromMaterial (yellow);
						sphere.tag = colorName;
						if (isPlayer)
							Camera.main.backgroundColor = bgYellow;
					} else if (colorName == "Green") {
						mesh.material.CopyPropertiesFromMaterial (green);
						sphere.tag = colorName;
						if (isPlayer)
							Camera.main.backgroundColor = bgGreen;
					} else if (colorName == "Purple") {
						mesh.material.CopyPropertiesFromMaterial (purple);
						sphere.tag = colorName;
						if (isPlayer)
							Camera.main.backgroundColor = bgPurple;
					}
				}
			}
		}
	}

	/// <summary>
	/// step is 0.1 / duration. A duration of 1 gives 0.1, which reaches 1 on the tenth tick.
	/// </summary>
	IEnumerator SlowGrayScale(float duration){
		float waitDuration = 0.1f;
		float step = waitDuration / duration;
		var gs = Camera.main.GetComponent<GrayScale> ();
		// The loop stops at the first value of 1 or more, which can pass 1: a duration of 0.15
		// gives a step of about 0.667 and ends near 1.33.
		while (gs.ScaleAmount < 1) {
			gs.ScaleAmount += step;
			yield return new WaitForSeconds (waitDuration);
		}
	}

	public virtual void Dead(bool bShowPlayerSplash){
		float dieDuration = 0.5f;
		// Speed is zeroed and IsLive cleared first, so FixedUpdate stops input, camera and score
		// work in the next step.
		spline.followSpeed = 0;
		IsLive = false;
		tail.SetActive(false);

		// This pauses every tween running now, such as boost reverts and jumps; the shake, move
		// and timed sequence created below start afterwards and still play.
		DOTween.PauseAll();

		fxGameObjects.SetActive(false);
        if(MonoSingleton<GameInfo>.Instance.UseVibrate)
		    Handheld.Vibrate ();

		dcUtil.PlaySound(MonoSingleton<SoundFx>.Instance.death);

		Camera.main.transform.DOShakePosition (dieDuration, 2, 40, 90);
		ball.transform.DOLocalMoveZ (-0.5f, dieDuration);
		// After dieDuration (0.5 s) the splash plays if requested. One second later the screen goes
		// fully grey and the game ends.
		DOTween.Sequence ().AppendInterval (dieDuration).AppendCallback(()=>{
            if (bShowPlayerSplash) {
                ShowPlayerSplash();
                DOTween.Sequence()
                    .Append(ball.transform.DOScale(2.5f, 0.1f))
                    .AppendCallback(()=> ball.gameObject.SetActive(false));
                MonoSingleton<UI>.Instance.effect.ShowPositiveParticle();
            }
        })
		.AppendInterval(1).AppendCallback(()=>{	
			Camera.main.GetComponent<GrayScale> ().ScaleAmount = 1;
            
            MonoSingleton<GameController>.Instance.gamestateInGame.End();
		});
	}

	/// <summary>
	/// Undoes Dead: grey is cleared, the ball reappears at full scale at its local origin (losing
	/// its sideways offset), tweens paused by Dead resume, and a 3 s invincibility with timer
	/// follows.
	/// </summary>
	public void Revive(){
		IsLive = true;
		tail.SetActive(true);
		Camera.main.GetComponent<GrayScale> ().ScaleAmount = 0;
		ball.gameObject.SetActive (true);
		ball.transform.localScale = Vector3.one;
		ball.transform.localPosition = Vector3.zero;

		fxGameObjects.SetActive(true);

		UsedContinue = true;
		DOTween.PlayAll ();

		BecomeInvincible ();
	}

	/// <summary>
	/// Each call starts a new coroutine that resets the shared invincibleDuration, so overlapping
	/// calls share one countdown but each blinks the renderer.
	/// </summary>
	public void BecomeInvincible(bool bShowTimer = true, float duration = 3){
		IsInvincible = true;
		StartCoroutine (Invincible (bShowTimer, duration));
	}

	IEnumerator Invincible(bool bShowTimer, float duration){
		invincibleDuration = duration;
		// The renderer is looked up once, so a skin swap while this runs leaves it blinking the
		// old instance.
		var smr = ballskin.GetComponentInChildren<Renderer> ();
		while (true) {
			smr.enabled = true;

			// Once the countdown reaches zero the timer is hidden and the renderer is left
			// enabled, so the ball cannot end up invisible.
			if (0 >= invincibleDuration) {
				if (bShowTimer) {
					MonoSingleton<UI>.Instance.ingame.HideReviveTimer();	
				}
				smr.enabled = true;			
				IsInvincible = false;
				yield break;
			}

			yield return new WaitForSeconds(0.1f);

			if (bShowTimer) {
				// The timer shows whole seconds rounded up: 2.4 s left shows 3.
				MonoSingleton<UI>.Instance.ingame.ShowReviveTimer((int)invincibleDuration + 1);
			}

			smr.enabled = false;
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// After 0.1 s, one pooled glow and one glow particle are spawned 100 units back in z from the
	/// sphere, tinted by colour, and returned to the pool after 0.5 s and 1 s; the particle's
	/// material is not set here.
	/// </summary>
	IEnumerator Preload () {
		yield return new WaitForSeconds (0.1f);

		var glow = MonoSingleton<ObjectManager>.Instance.GetObject ("FxBallGlow");
		glow.gameObject.SetActive (true);
		glow.GetComponent<Animator> ().Play ("");
		DOTween.Sequence ().AppendInterval (0.5f).AppendCallback (() => {
			MonoSingleton<ObjectManager>.Instance.PushObject ("FxBallGlow", glow);
		});
		glow.transform.SetParent (ball.transform);
		glow.transform.position = sphere.transform.position + new Vector3 (0, 0, -100);
		glow.transform.localRotation = Quaternion.Euler (90, 0, 180);
		if (sphere.tag.Equals ("Red")) {
			glow.GetComponent<MeshRenderer> ().material = fxGlowMaterialRed;
		} else if (sphere.tag.Equals ("Green")) {
			glow.GetComponent<MeshRenderer> ().material = fxGlowMaterialGreen;
		} else if (sphere.tag.Equals ("Yellow")) {
			glow.GetComponent<MeshRenderer> ().material = fxGlowMaterialYellow;
		} else if (sphere.tag.Equals ("Purple")) {
			glow.GetComponent<MeshRenderer> ().material = fxGlowMaterialPurple;
		}

		var particle = MonoSingleton<ObjectManager>.Instance.GetObject ("FxGlowParticle");
		particle.gameObject.SetActive (true);
		particle.GetComponent<ParticleSystem> ().Play ();
		DOTween.Sequence ().AppendInterval (1f).AppendCallback (() => {
			MonoSingleton<ObjectManager>.Instance.PushObject ("FxGlowParticle", particle);
		});
		particle.transform.SetParent (ball.transform);
		particle.transform.position = sphere.transform.position + new Vector3 (0, 0, -100);
		particle.transform.localScale = Vector3.one;
		particle.transform.localRotation = Quaternion.Euler (-102.397f, 0, 0);
	}

	/// <summary>
	/// The ring sits at the ball's local position and the splash one unit above it; both are
	/// destroyed after 2 s, and the splash takes the current colour's material.
	/// </summary>
	public void ShowPlayerSplash() {
		var explodeRing = Instantiate (fxPlayerExplodeRing, transform);
		explodeRing.transform.localPosition = ball.transform.localPosition;
		Destroy (explodeRing, 2);

		var go = Instantiate (fxBallSplash, transform);
		go.transform.localPosition = ball.transform.localPosition + Vector3.up;
		Destroy (go, 2);

		string colorName = sphere.tag;
		if (colorName == "Red") {
			go.GetComponent<Renderer> ().material.CopyPropertiesFromMaterial (fxSplashMaterialRed);
		} else if (colorName == "Green") {
			go.GetComponent<Renderer> ().material.CopyPropertiesFromMaterial (fxSplashMaterialGreen);
		} else if (colorName == "Yellow") {
			go.GetComponent<Renderer> ().material.CopyPropertiesFromMaterial (fxSplashMaterialYellow);
		} else if (colorName == "Purple") {
			go.GetComponent<Renderer> ().material.CopyPropertiesFromMaterial (fxSplashMaterialPurple);
		}
	}

	/// <summary>
	/// A pooled splash is placed 1.2 up and 0.5 forward of the given object, tinted by the player's
	/// current colour, and returned to the pool after 1 s.
	/// </summary>
	public void ShowBallSplash (GameObject obj){
		var fx = MonoSingleton<ObjectManager>.Instance.GetObject ("FxSplash");

		fx.gameObject.SetActive (true);
		fx.GetComponent<ParticleSystem> ().Play ();
		DOTween.Sequence ().AppendInterval (1f).AppendCallback (() => {
			MonoSingleton<ObjectManager>.Instance.PushObject ("FxSplash", fx);
		});
		fx.transform.position = obj.transform.position + new Vector3 (0, 1.2f, .5f);
		fx.transform.rotation = obj.transform.rotation;
		fx.transform.localScale = Vector3.one;

		string colorName = sphere.tag;
		if (colorName == "Red") {
			fx.GetComponent<Renderer> ().material.CopyPropertiesFromMaterial (fxSplashMaterialRed);
		} else if (colorName == "Green") {
			fx.GetComponent<Renderer> ().material.CopyPropertiesFromMaterial (fxSplashMaterialGreen);
		} else if (colorName == "Yellow") {
			fx.GetComponent<Renderer> ().material.CopyPropertiesFromMaterial (fxSplashMaterialYellow);
		} else if (colorName == "Purple") {
			fx.GetComponent<Renderer> ().material.CopyPropertiesFromMaterial (fxSplashMaterialPurple);
		}
	}

	/// <summary>
	/// The glow and particle are parented to the ball so they move with it, tinted by colour, and
	/// returned to their pools after 0.5 s and 1 s; the ball pulses to 1.5 scale and back over 0.2
	/// s while the white overlay flashes.
	/// </summary>
	public void ShowGainBallFx(){
		var glow = MonoSingleton<ObjectManager>.Instance.GetObject ("FxBallGlow");
		glow.gameObject.SetActive (true);
		glow.GetComponent<Animator> ().Play ("");
		DOTween.Sequence ().AppendInterval (0.5f).AppendCallback (() => {
			MonoSingleton<ObjectManager>.Instance.PushObject ("FxBallGlow", glow);
		});
		glow.transform.SetParent (ball.transform);
		glow.transform.position = sphere.transform.position;
		glow.transform.localRotation = Quaternion.Euler (90, 0, 180);
		if (sphere.tag.Equals ("Red")) {
			glow.GetComponent<MeshRenderer> ().material = fxGlowMaterialRed;
		} else if (sphere.tag.Equals ("Green")) {
			glow.GetComponent<MeshRenderer> ().material = fxGlowMaterialGreen;
		} else if (sphere.tag.Equals ("Yellow")) {
			glow.GetComponent<MeshRenderer> ().material = fxGlowMaterialYellow;
		} else if (sphere.tag.Equals ("Purple")) {
			glow.GetComponent<MeshRenderer> ().material = fxGlowMaterialPurple;
		}

		var particle = MonoSingleton<ObjectManager>.Instance.GetObject ("FxGlowParticle");
		particle.gameObject.SetActive (true);
		particle.GetComponent<ParticleSystem> ().Play ();
		DOTween.Sequence ().AppendInterval (1f).AppendCallback (() => {
			MonoSingleton<ObjectManager>.Instance.PushObject ("FxGlowParticle", particle);
		});

		particle.transform.SetParent (ball.transform);
		particle.transform.position = sphere.transform.position;
		particle.transform.localScale = Vector3.one;
		particle.transform.localRotation = Quaternion.Euler (-102.397f, 0, 0);
		if (sphere.tag.Equals ("Red")) {
			particle.GetComponent<Renderer> ().material = fxGlowParticleMaterialRed;
		} else if (sphere.tag.Equals ("Green")) {
			particle.GetComponent<Renderer> ().material = fxGlowParticleMaterialGreen;
		} else if (sphere.tag.Equals ("Yellow")) {
			particle.GetComponent<Renderer> ().material = fxGlowParticleMaterialYellow;
		} else if (sphere.tag.Equals ("Purple")) {
			particle.GetComponent<Renderer> ().material = fxGlowParticleMaterialPurple;
		}

		DOTween.Sequence()
			.Append(ball.transform.DOScale(1.5f, 0.1f))
			.Append(ball.transform.DOScale(1f, 0.1f));

		DOTween.Sequence ()
			.Append (sphere_white.GetComponent<MeshRenderer> ().material.DOFade (1, .1f))
			.Append (sphere_white.GetComponent<MeshRenderer> ().material.DOFade (0, .1f));
	}

	public void ShowChangeColorFx(){
		var fx = Instantiate (fxPlayerStageJump);
		if (fx != null) {
			fx.transform.SetParent (ball.transform);
			fx.transform.position = sphere.transform.position;
			Destroy (fx, 2f);

			// Red is the default, so an unrecognised tag still gives a valid colour; alpha is
			// forced to 1 for the root and each direct child particle system.
			Color color = fxGlowMaterialRed.color;
			string colorName = sphere.tag;
			if (colorName == "Red") {
				color = fxGlowMaterialRed.color;
			} else if (colorName == "Green") {
				color = fxGlowMaterialGreen.color;
			} else if (colorName == "Yellow") {
				color = fxGlowMaterialYellow.color;
			} else if (colorName == "Purple") {
				color = fxGlowMaterialPurple.color;
			}
			color.a = 1f;
			fx.GetComponent<ParticleSystem> ().startColor = color;
			for (int i = 0; i < fx.transform.childCount; i++) {
				var child = fx.transform.GetChild (i);
				if (child != null) {
					child.GetComponent<ParticleSystem> ().startColor = color;
				}
			}
		}
	}

	public void ShowSpeedUpFx(){
		var go = Instantiate (fxPlayerGlow, ball.transform);
		go.transform.position = sphere.transform.position;
		// Speed-up effects always use the purple materials, whatever the current colour.
		go.GetComponent<MeshRenderer>().material = fxGlowMaterialPurple;
		Destroy (go, .5f);
		var particle = Instantiate (fxPlayerGlowParticle, ball.transform);
		particle.transform.position = sphere.transform.position;
		particle.GetComponent<Renderer>().material = fxGlowParticleMaterialPurple;
		Destroy (particle, 1f);

		DOTween.Sequence()
			.Append(ball.transform.DOScale(1.5f, 0.1f))
			.Append(ball.transform.DOScale(1f, 0.1f));
		DOTween.Sequence ()
			.Append (sphere_white.GetComponent<MeshRenderer> ().material.DOFade (1, .1f))
			.Append (sphere_white.GetComponent<MeshRenderer> ().material.DOFade (0, .1f));

		// The "Speed Up!" text appears only when the speed manager's current entry has key 1.
		if (SpeedManager.Instance.curInfo != null && SpeedManager.Instance.curInfo.key == 1) {
			var fxStar = Instantiate (fxGainPoint);
			fxStar.ShowPerfect ("Speed Up!", sphere.transform.position);
			fxStar.textPoint.fontSize = 40;
		}
	}

	public void ShowGainPoint(int point, GameObject obj, bool isCombo = false){
		var go = MonoSingleton<ObjectManager>.Instance.GetObject ("FxPoint");
		// If the pool has no FxPoint object, no point text is shown; otherwise it is shown at the
		// sphere and pushed back to the pool after 1 s.
		if (go != null) {
			go.SetActive (true);
			go.GetComponent<FxGainStar> ().Show (point, sphere.transform.position, null, false);
			MonoSingleton<ObjectManager>.Instance.PushObject (go.name, go, 1f);
		}
	}

	/// <summary>
	/// Each letter gets a new FxGainStar under fxGameObjects, so Dead's deactivation of that parent
	/// also hides these.
	/// </summary>
	public void ShowGainWord(string character, int index, Action callback){
		Instantiate (fxGainPoint, fxGameObjects.transform).GetComponent<FxGainStar>().ShowGainWord(character, sphere.transform.position, index, callback);
	}

	public void SetSpline(SplineComputer computer) {
		spline.AddComputer (computer);
	}

	/// <summary>
	/// A contact within 1 s of the previous one extends the streak, and a slower one restarts it at
	/// 0; a streak reaching 4 shows the banner and resets, so five quick contacts in a row trigger
	/// it.
	/// </summary>
	public void ShowAwesome(){
		if (awesomeCountDelay > 1f) { //연속접촉이 아니면
			awesomeCount = 0;
		} else {
			awesomeCount++;
		}
		awesomeCountDelay = 0f;

		if (awesomeCount >= 4) {
			MonoSingleton<UI>.Instance.ingame.ShowAwesome();
			awesomeCount = 0;
			awesomeCountDelay = 0f;
		}
	}

	public void ShowChallengeCompleteFx() {
		Instantiate (fxGainPoint).ShowPerfect ("GREAT", sphere.transform.position);
	}

	public void IncreaseCombo(){
		ComboCount++;
		MonoSingleton<UI>.Instance.ingame.ShowPerfect (ComboCount, sphere.transform.position);
	}

	/// <summary>
	/// Returns whether a combo was actually broken, so callers can react only when one existed.
	/// </summary>
	public bool CancelCombo() {
		if (ComboCount > 0) {
			ComboCount = 0;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The camera zooms out in 0.2 s and eases back over duration, after killing any earlier camera
	/// sequence so the tweens do not fight.
	/// </summary>
	public void FxZoomOutIn(float duration = 3){
		
		if (seqFov != null) {
			seqFov.Kill();
			seqFov = null;
		}
		if (seqMoveY != null) {
			seqMoveY.Kill();
			seqMoveY = null;
		}
		if (seqMoveZ != null) {
			seqMoveZ.Kill();
			seqMoveZ = null;
		}

		var windFx = Instantiate(fxWind);
		windFx.transform.position = transform.position;
		windFx.transform.rotation = transform.rotation;
		Destroy(windFx,2);

		seqFov = DOTween.Sequence()
			.Append(Camera.main.DOFieldOfView(90,0.2f))
			.Append(Camera.main.DOFieldOfView(60,duration));

		seqMoveY = DOTween.Sequence()
			.Append(Camera.main.transform.DOLocalMoveY(2.5f,0.2f))
			.Append(Camera.main.transform.DOLocalMoveY(3.21f,duration));

		seqMoveZ = DOTween.Sequence()
			.Append(Camera.main.transform.DOLocalMoveZ(-9,0.2f))
			.Append(Camera.main.transform.DOLocalMoveZ(-11f,duration));
	}

	/// <summary>
	/// The camera zooms out in 0.1 s, holds for duration, then snaps back in 0.1 s.
	/// </summary>
	public void FxZoomOutInBigBoost(float duration = 3){
		if (seqFov != null) {
			seqFov.Kill();
			seqFov = null;
		}
		if (seqMoveY != null) {
			seqMoveY.Kill();
			seqMoveY = null;
		}
		if (seqMoveZ != null) {
			seqMoveZ.Kill();
			seqMoveZ = null;
		}

		var windFx = Instantiate(fxWind);
		windFx.transform.position = transform.position;
		windFx.transform.rotation = transform.rotation;
		Destroy(windFx,2);

		seqFov = DOTween.Sequence()
			.Append(Camera.main.DOFieldOfView(90,0.1f))
			.AppendInterval(duration)
			.Append(Camera.main.DOFieldOfView(60,0.1f));
		
		seqMoveY = DOTween.Sequence()
			.Append(Camera.main.transform.DOLocalMoveY(2.5f,0.1f))
			.AppendInterval(duration)
			.Append(Camera.main.transform.DOLocalMoveY(3.21f,0.1f));
		
		seqMoveZ = DOTween.Sequence()
			.Append(Camera.main.transform.DOLocalMoveZ(-9,0.1f))
			.AppendInterval(duration)
			.Append(Camera.main.transform.DOLocalMoveZ(-11f,0.1f));
	}

	public virtual float GetCurrentRaceProgress() {
		// Levels done plus the fraction of the current spline: Track 2 at 50 percent gives 1.5.
		return Track - 1 + (float)spline.result.percent;
	}

	public virtual void SetRank(int rank) {
		Rank = rank;
		// The rank is also written into the shared score field, which FixedUpdate then shows as
		// the point counter.
		MonoSingleton<GameInfo>.Instance.Score = rank;
		if (DalmevanSauce.GetPlayerCohort() == "CHANGE_UI_SKIN") {
			MonoSingleton<UI>.Instance.ingame.UpdateRankNew ();		
		}else {
			MonoSingleton<UI>.Instance.ingame.raceTh.text = MonoSingleton<RaceManager>.Instance.curInfo.GetThString (rank);
		}
	}

	public void PauseMove() {
		// The current speed is saved so ResumeMove can restore it; rolling also stops.
		prevSpeed = spline.followSpeed;
		spline.followSpeed = 0;
		useRollBall = false;
	}

	public void ResumeMove() {
		spline.followSpeed = prevSpeed;
		// Rolling is restored from the skin's setting, not from its value before the pause.
		SkinInfo skin = SkinManager.Instance.GetSkinInfo(skinId);
		if (skin != null) {
			useRollBall = skin.useRollSphere;
		}
	}

	public void BreakMove(Action callback = null) {
        dcUtil.Log("BreakMove");
		StartCoroutine(RoutineBreakMove(callback));
	}

	IEnumerator RoutineBreakMove(Action callback) {
		// Speed drops in ten steps of 0.1 s, about 1 s in total: 100 falls by 10 per tick. A
		// starting speed of 0 skips the loop.
		float step = spline.followSpeed / 10;
		float rollStep = rollSpeed / 10;
		while (spline.followSpeed > 0) {
			spline.followSpeed -= step;
			rollSpeed -= rollStep;
			yield return new WaitForSeconds(0.1f);
		}
		// Pending boost reverts are killed after the speed reaches 0 so they cannot subtract
		// dashSpeed afterwards and make it negative.
		ClearSpeedUpSeq();
		spline.followSpeed = 0;
		rollSpeed = 0;
		useRollBall = false;

		if (callback != null) callback.Invoke();
	}

	public void AccelMove(float speed, Action callback = null)
	{
        dcUtil.Log("AccelMove");

		targetSpeed = speed;
		MyDebug.Log("dev--Player--AccelMove--"+targetSpeed);
		StartCoroutine(RoutineAccelMove(callback));
	}

	IEnumerator RoutineAccelMove(Action callback)
	{
		fxSlowA.SetActive(true);
		// The target speed is applied at once; the waits below only shape the slow-motion effect.
		spline.followSpeed = targetSpeed;
		MyDebug.Log("dev--Player--RoutineAccelMove--"+spline);
		yield return new WaitForSeconds(0.3f);
		// WaitForSeconds runs on scaled time, so the 0.2 s at time scale 0.3 lasts about 0.67 s of
		// real time.
		Time.timeScale = 0.3f;
		yield return new WaitForSeconds(0.2f);
		Time.timeScale = 1f;

		// Cleared here so later LevelUp and SetNormalSpeed calls set speed directly.
		bSlowStart = false;

		Camera.main.DOFieldOfView(60,0.3f);
		Camera.main.transform.DOLocalMoveY(3.21f,0.3f);
		Camera.main.transform.DOLocalMoveZ(-11,0.3f);

		fxSlowA.SetActive(false);
		fxSlowB.SetActive(true);
		DOTween.Sequence().AppendInterval(2f).AppendCallback(HideSlowBackgroundFx);
		
		if (callback != null) callback.Invoke();
	}

	private void HideSlowBackgroundFx()
	{
		fxSlowB.SetActive(false);
	}

	public static float GetRoadWidth() {
        // The map's own width is used when it is positive; otherwise this falls back to the
        // constant. FixedUpdate's clamp asks GameLogic for its width instead.
        if (Instance == null || Instance.spline == null) return RoadWidth;
		
		if (Instance.spline.computer != null) {
			var map = Instance.spline.computer.GetComponent<Map>();
			if (map != null && map.roadWidth > 0)
                return map.roadWidth;
		}
		return RoadWidth;
	}

	private Sequence seqGainedBall;
	public void GainedBall() {
		// A repeated call restarts the 0.1 s window instead of stacking windows.
		if (seqGainedBall != null) {
			seqGainedBall.Kill();
		}

		bGainedBall = true;
		seqGainedBall = DOTween.Sequence()
			.AppendInterval(0.1f)
			.AppendCallback(()=>{
				bGainedBall = false;
				seqGainedBall = null;
			});
	}

	public Map GetCurMap() {
		var map = spline.computer.GetComponent<Map>();
		return map;
	}

	public void OnStart() {

	}
	
	public void SetCameraAsNormal()    {
        StageManager.Instance.SetOriginNormal();
        mainCamera.transform.SetPositionAndRotation(baseCamera.transform.position, baseCamera.transform.rotation);
        // The spline is set to the stage origin and restarted at 91.3 percent of it, while the
        // animation state restarts at 0.
        spline.computer = StageManager.Instance.origin;
		spline.Restart(0.913f);
	}
    
    public void SetCameraAsAnimationState() {
        StageManager.Instance.SetOriginAnimation();
        mainCamera.transform.SetPositionAndRotation(StageManager.Instance.newMainUICamera.transform.position, StageManager.Instance.newMainUICamera.transform.rotation);
        spline.computer = StageManager.Instance.origin;
        spline.Restart(0);
    }

	// Change Skin
    public void ShowCameraAnimation() {
        mainCamera.GetComponent<Animator>().enabled = true;
    }
    
    public void StopCameraAnimation() {
        mainCamera.GetComponent<Animator> ().enabled = false;
    }
    
    public void StopSkinAnimation() {
        // Only SkinMeshAni skins have an animator to freeze; the speed is set to 0 so the pose
        // holds without disabling the animator.
        if (skinType != SkinType.SkinMeshAni)
            return;
        
        Animator ani = ballskin.GetComponentInChildren<Animator>();
        if (ani != null) {
            ani.speed = 0;
        }
    }
    
    public void PlaySkinAnimation() {
        if (skinType != SkinType.SkinMeshAni)
            return;

        Animator ani = ballskin.GetComponentInChildren<Animator>();
        if (ani != null) {
            ani.speed = 1;
        }
    }
    
    public void PlayBallAnimation() {
        Animator ani = ball.GetComponent<Animator>();
        if (ani != null) {
            ani.enabled = true;
        }
    }

    public void StopBallAnimation()
    {
        Animator ani = ball.GetComponent<Animator>();
        if (ani != null)
        {
            // Rebind returns the ball to its default animated pose before the animator is turned
            // off, so it does not stay in a mid-animation transform.
            ani.Rebind();
            ani.enabled = false;
        }
    }
}
