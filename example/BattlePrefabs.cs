// The battle's prefabs in the host: Monster/…, Hero/…, Skill/…, BattleBG/… and the pooled objects the
// battle scene refers to, built as the prefab files would hold them (blank placeholder art).
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Registration must finish before the battle scene is built, because the scene reads the static
/// prefab fields below while it builds (BattleScene.Register calls Register first for that reason).
/// </summary>
public static class BattlePrefabs
{
	// Prefabs the scene's fields point at (not loaded by path).
	public static GameObject HitFx;
	public static GameObject CriticalFx;
	public static GameObject Message;
	public static GameObject ChargeFx;
	/// <summary>
	/// BattleScene uses this as the item prototype of the battle UI. Like every field here, it is
	/// null until Register has run.
	/// </summary>
	public static GameObject ItemDrop;
	/// <summary>
	/// The black block the battle's fading indicator copies for each cell of its table.
	/// </summary>
	public static GameObject Block;

	/// <summary>
	/// Builds every path-registered prefab first (monsters, heroes, skills, backgrounds), then the
	/// six prefabs that are only reached through the static fields.
	/// </summary>
	public static void Register()
	{
		for (int i = 1; i <= 9; i++)
		{
			// The "000" format pads the number, so i = 7 gives "Mob007". Only Mob009 has three
			// members; all nine are 256 px tall, while Mob061 (the last boss) and Mob071 below are
			// 512.
			Monster("Mob" + i.ToString("000"), i == 9 ? 3 : 1, false, 256);
		}
		Monster("Mob061", 1, true, 512);
		Monster("Mob071", 1, false, 512);
		for (int i = 1; i <= 4; i++)
		{
			Hero("Hero" + i.ToString("000"));
		}
		Skills();
		// Worlds 1 to 5 give BattleBG/stage001 to stage005. World 5 takes the default case of
		// Background's switch.
		for (int w = 1; w <= 5; w++)
		{
			Background(w);
		}

		// Both hit effects play once at 12 fps and are built active. The critical one has 8 frames
		// instead of 6, so it lasts 2/3 s instead of 1/2 s.
		HitFx = Prefab(() => HitSprite("Hit FX", 6));
		CriticalFx = Prefab(() => HitSprite("Critical FX", 8));
		Message = Prefab(MessageBubble);
		ChargeFx = Prefab(Charge);
		ItemDrop = Prefab(() =>
		{
			var go = Build.Go("Item Drop");
			// The width line relies on adding ItemDrop leaving a UISprite on the same object. That
			// is the sprite given the 64 px width.
			Build.Add<ItemDrop>(go).GetComponent<UISprite>().width = 64;
			return go;
		});
		Block = Prefab(() =>
		{
			// A 320×240 black cell with a disabled fade-out (alpha 1 to 0 over 0.4 s), so it stays
			// opaque until something enables the tween.
			var s = Build.Sprite(null, "Block", "black");
			s.width = 320;
			s.height = 240;
			s.color = Color.black;
			var t = Off(Build.Add<TweenAlpha>(s.gameObject));
			t.from = 1f;
			t.to = 0f;
			t.duration = 0.4f;
			return s.gameObject;
		});
	}

	/// <summary>
	/// Hands the builder to EngineHost.BuildPrefab and returns whatever that gives back. Every
	/// prefab in this class goes through here.
	/// </summary>
	static GameObject Prefab(System.Func<GameObject> build)
	{
		return EngineHost.BuildPrefab(build);
	}

	/// <summary>
	/// Path overload of Register: builds the prefab and files it under the given path, such as
	/// "Monster/Mob001".
	/// </summary>
	static void Register(string path, System.Func<GameObject> build)
	{
		EngineHost.RegisterPrefab(path, Prefab(build));
	}

	/// <summary>
	/// Disables the behaviour and returns the same instance, so adding and switching off fit in one
	/// expression, as in Off(Build.Add&lt;TweenAlpha&gt;(...)).
	/// </summary>
	public static T Off<T>(T b) where T : Behaviour
	{
		b.enabled = false;
		return b;
	}

	// A UI2DSprite stepping through `frames` blank frames at `fps` on `go`.
	static UI2DSpriteAnimation Anim(GameObject go, int frames, int fps, bool loop, int size = 128)
	{
		// An existing UI2DSprite is reused, so calling this on an object that already has one does
		// not add a second.
		var s = go.GetComponent<UI2DSprite>();
		if (s == null)
		{
			s = Build.Add<UI2DSprite>(go);
		}
		// The still sprite and the frames are blank sprites named after the object. For "Heal"
		// with 8 frames, the frames are "Heal 0" to "Heal 7".
		s.sprite2D = Build.BlankSprite(go.name);
		s.width = s.height = size;
		var a = Build.Add<UI2DSpriteAnimation>(go);
		a.framesPerSecond = fps;
		a.loop = loop;
		a.frames = new Sprite[frames];
		for (int i = 0; i < frames; i++)
		{
			a.frames[i] = Build.BlankSprite(go.name + " " + i);
		}
		return a;
	}

	// A one-shot sprite effect that hides itself when its animation ends (hits, attack effects).
	static GameObject HitSprite(string name, int frames, Transform parent = null, bool active = true)
	{
		var go = Build.Go(name, parent, active);
		// At 12 fps, a 6-frame effect lasts half a second and an 8-frame one two thirds of a
		// second. No looping, so the animation ends and the resetter can act.
		Anim(go, frames, 12, false);
		Build.Add<UI2DAnimationResetter>(go);
		return go;
	}

	static ParticleSystem Particles(GameObject go, float rate)
	{
		// The renderer is added before the system. The rate set here is the starting emission per
		// second, which the random emitter effects vary within their own ranges.
		Build.Add<ParticleSystemRenderer>(go);
		var p = Build.Add<ParticleSystem>(go);
		p.emissionRate = rate;
		return p;
	}

	// ---- monsters: an Enemy (or LastBoss) whose every child is a member with EnemyAnimator
	static void Monster(string code, int members, bool lastBoss, int height)
	{
		// The lambda captures code, members, lastBoss and height, so each registered prefab builds
		// its own monster whenever EngineHost runs it.
		Register("Monster/" + code, () =>
		{
			var go = Build.Go(code);
			if (lastBoss)
			{
				Build.Add<LastBoss>(go);
			}
			else
			{
				Build.Add<Enemy>(go);
			}
			for (int m = 0; m < members; m++)
			{
				// A single member is named "Body"; several are "Member 1", "Member 2" and so on.
				var member = Build.Go(members == 1 ? "Body" : "Member " + (m + 1), go);
				// One member sits at the origin. With three: m = 0 at (-70, 120), m = 1 at (70,
				// 0), m = 2 at (-70, -120), alternating left and right and stacked evenly about y
				// = 0.
				member.transform.localPosition = new Vector3(members == 1 ? 0 : (m % 2 == 0 ? -70 : 70), (members - 1) * 60 - m * 120, 0);
				var anim = Build.Add<EnemyAnimator>(member); // with its Animator, AnimatedColor, UI2DSprite
				// Reads back the UI2DSprite that adding EnemyAnimator leaves on the member, then
				// gives it a blank sprite sized height × height.
				var sprite = member.GetComponent<UI2DSprite>();
				sprite.sprite2D = Build.BlankSprite(code);
				sprite.width = sprite.height = height;
				// The attack effect hides itself when played, which ends the member's attack move.
				var fx = HitSprite("Attack FX", 6, member.transform, false);
				var snd = Build.Add<sound_fx_play>(fx);
				snd.soundName = "W_attack";
				snd.volume = 1f;
				anim.attackFX = fx;
				// Only the last boss's first member gets the Vanish FX anchor, 60 px above its
				// centre. With one member, that is the Body.
				if (lastBoss && m == 0)
				{
					Build.Go("Vanish FX", member.transform).transform.localPosition = new Vector3(0, 60, 0);
				}
			}
			return go;
		});
	}

	// ---- heroes: Hero on the root, its HeroAnimator on the body with the effect and message anchors
	static void Hero(string code)
	{
		// Registered as "Hero/Hero001" to "Hero/Hero004". All share the same layout and a 128 px
		// body sprite.
		Register("Hero/" + code, () =>
		{
			var go = Build.Go(code);
			Build.Add<Hero>(go);
			var body = Build.Go("Body", go);
			var anim = Build.Add<HeroAnimator>(body); // with its Animator and UI2DSprite
			var sprite = body.GetComponent<UI2DSprite>();
			sprite.sprite2D = Build.BlankSprite(code);
			sprite.width = sprite.height = 128;
			anim.fxTransform = Build.Go("FX", body).transform;
			anim.messageTransform = Build.Go("Message Anchor", body).transform;
			// 90 px up puts the message anchor above the 128 px body, whose top edge is at 64.
			anim.messageTransform.localPosition = new Vector3(0, 90, 0);
			return go;
		});
	}

	// ---- skills: one prefab per pool name of SkillManager
	static void Skills()
	{
		Register("Skill/Heal", () =>
		{
			// An inactive one-shot of 8 frames. Its sound slot 0 plays "heal" at half volume 0.2 s
			// in.
			var go = HitSprite("Heal", 8, null, false);
			var snd = Build.Add<sound_fx_set_player>(go);
			snd.sf_slot00 = true;
			snd.sfName00 = "heal";
			snd.volume00 = 0.5f;
			snd.delay00 = 0.2f;
			return go;
		});
		Register("Skill/Bash", () =>
		{
			// The null is cast so the call binds to the Build.Go overload that takes a parent
			// Transform. The false builds it inactive, like the other pooled skills.
			var go = Build.Go("Bash", (Transform)null, false);
			// 12 frames at 24 fps loop every half second. The attack sound comes 0.4 s in.
			Anim(go, 12, 24, true);
			var snd = Build.Add<sound_fx_play>(go);
			snd.soundName = "W_attack";
			snd.volume = 1f;
			snd.delay = 0.4f;
			return go;
		});
		Register("Skill/Shield", () =>
		{
			var go = Build.Go("Shield", (Transform)null, false);
			Anim(go, 8, 12, true);
			var glow = Build.Sprite(go.transform, "Shield Glow", "shield-glow");
			// The glow child is switched on by enableEffect 0.3 s after the shield starts.
			var e = Build.Add<enableEffect>(go);
			e.delayEnable = 0.3f;
			e.getGameObjectList = new[] { glow.gameObject };
			return go;
		});
		Register("Skill/Critical Wound", () =>
		{
			var go = Build.Go("Critical Wound", (Transform)null, false);
			Anim(go, 8, 12, true);
			Build.Add<sound_level_max>(go).volume00 = 1f;
			return go;
		});
		Register("Skill/Demon Bite", () =>
		{
			var go = Build.Go("Demon Bite", (Transform)null, false);
			Anim(go, 8, 16, true);
			var blood = Build.Sprite(go.transform, "Blood", "blood");
			// Blood splashes spawn every 0.05 to 0.15 s, last 0.1 to 0.2 s, and land within 40 px
			// of the centre on each axis.
			var spawn = Build.Add<randomSpawnEffect>(go);
			spawn.effectA = blood.gameObject;
			spawn.randomMin = 0.05f;
			spawn.randomMax = 0.15f;
			spawn.playableDurationMin = 0.1f;
			spawn.playableDurationMax = 0.2f;
			spawn.randomPosXmin = -40;
			spawn.randomPosXmax = 40;
			spawn.randomPosYmin = -40;
			spawn.randomPosYmax = 40;
			return go;
		});
		// Dimension stays active in the pool: its DimensionAnimation caches the skeletons when it starts.
		Register("Skill/Dimension", () =>
		{
			// The only skill built without the inactive flag, matching the note above.
			var go = Build.Go("Dimension");
			Build.Add<DimensionAnimation>(go);
			// One data asset with a 1.2 s animation named "animation" is shared by all five rifts,
			// which are built inactive.
			var data = new SkeletonDataAsset();
			data.skeletonData.animations.Add(new Spine.Animation("animation", 1.2f));
			for (int i = 1; i <= 5; i++)
			{
				var rift = Build.Add<SkeletonAnimation>("Rift " + i, go.transform, false);
				rift.skeletonDataAsset = data;
			}
			// On the first rift, so the sound starts when the rifts first show (the pooled root stays active).
			var snd = Build.Add<sound_fx_set_player>(go.transform.GetChild(0).gameObject);
			snd.sf_slot00 = true;
			snd.sfName00 = "Boss_Boom1";
			snd.volume00 = 0.3f;
			return go;
		});
		// Vanish: child 0 the flash with its tweens, child 1 the skeleton.
		Register("Skill/Vanish", () =>
		{
			var go = Build.Go("Vanish", (Transform)null, false);
			// Four booms a third of a second apart, then the big one as the damage lands (1.4 s in).
			var snd = Build.Add<sound_fx_boss_death>(go);
			snd.volume00 = 0.6f;
			snd.delay00 = 0f;
			snd.volume01 = 0.6f;
			snd.delay01 = 0.35f;
			snd.volume02 = 0.6f;
			snd.delay02 = 0.7f;
			snd.volume03 = 0.6f;
			snd.delay03 = 1.05f;
			snd.volume04 = 1f;
			snd.delay04 = 1.4f;
			var flash = Build.Sprite(go.transform, "Vanish Flash", "flash");
			// Both flash tweens start disabled: the scale grows 1 to 8 over 2 s while the alpha
			// fades out in the first second.
			var ts = Off(Build.Add<TweenScale>(flash.gameObject));
			ts.from = Vector3.one;
			ts.to = new Vector3(8, 8, 1);
			ts.duration = 2f;
			var ta = Off(Build.Add<TweenAlpha>(flash.gameObject));
			ta.from = 1f;
			ta.to = 0f;
			ta.duration = 1f;
			// Child 1 of Vanish, built inactive with its own 3 s animation.
			var spine = Build.Add<SkeletonAnimation>("Vanish Spine", go.transform, false);
			spine.skeletonDataAsset = new SkeletonDataAsset();
			spine.skeletonDataAsset.skeletonData.animations.Add(new Spine.Animation("animation", 3f));
			return go;
		});
		// The pool path and the object name both come from SkillManager.FLARE, so the two stay in
		// step.
		Register("Skill/" + SkillManager.FLARE, Flare);
	}

	// Flare: a stretched particle burst, a beam drawn between two points and rays turning in.
	static GameObject Flare()
	{
		var go = Build.Go(SkillManager.FLARE, (Transform)null, false);
		// Starts at 40 particles per second. stretcheRenderingEffect then varies the rate between
		// 20 and 60 and the velocity scale between 0.1 and 0.6.
		Particles(go, 40f);
		var st = Build.Add<stretcheRenderingEffect>(go);
		st.velocityScaleSpeedMin = 0.1f;
		st.velocityScaleSpeedMax = 0.6f;
		st.emissionRateMin = 20;
		st.emissionRateMax = 60;
		st.delayRegenTimeRenderer = 6;
		st.delayRegenTimeSys = 4;

		var origin = Build.Go("Flare Origin", go).transform;
		// The beam runs from 400 px above the root down to the target at the root's origin.
		// line2pos is given both ends.
		origin.localPosition = new Vector3(0, 400, 0);
		var target = Build.Go("Flare Target", go).transform;
		var beam = Build.Go("Flare Beam", go);
		Build.Add<LineRenderer>(beam);
		var line = Build.Add<line2pos>(beam);
		line.origin = origin;
		line.destination = target;

		var rays = Build.Go("Flare Rays", go);
		rays.transform.localPosition = new Vector3(0, -1, 0);
		var r = Build.Add<rotationLineBattleEffect>(rays);
		r.delayEnable = 0.1f;
		// Two ray sprites; the second is enabled 0.1 s after the first.
		r.getGameObjectList = new[] { Build.Sprite(rays.transform, "Ray 1", "ray").gameObject, Build.Sprite(rays.transform, "Ray 2", "ray").gameObject };
		r.delayGameObjectList = new[] { 0.1f, 0.2f };
		r.positionEnableObjectList = new[] { true, true };
		// Each chained assignment stores one array in both fields, so the top and bottom lists are
		// the same instance and a change to one shows in the other. The rays move from x = ±30 to
		// the origin, because a new Vector3[2] holds zeros.
		r.positionBeginGameObjectList = r.positionBeginBotGameObjectList = new[] { new Vector3(-30, 0, 0), new Vector3(30, 0, 0) };
		r.positionEndGameObjectList = r.positionEndBotGameObjectList = new Vector3[2];
		r.positionTimeObjectList = new[] { 0.3f, 0.3f };
		r.rotationEnableObjectList = new[] { true, true };
		// The rays turn from +60° and −60° to 0° over 0.4 s with an expo ease. The second ray's
		// turn starts 0.1 s later.
		r.rotationZBeginGameObjectList = r.rotationZBeginBotGameObjectList = new[] { new Vector3(0, 0, 60), new Vector3(0, 0, -60) };
		r.rotationZEndObjectList = r.rotationZEndBotObjectList = new Vector3[2];
		r.rotationTimeObjectList = new[] { 0.4f, 0.4f };
		r.rotationCureAniObjectList = new[] { "easeOutExpo", "easeOutExpo" };
		r.rotationDelayObjectList = new[] { 0f, 0.1f };
		// One flag per ray, matching the two entries of every other list here.
		r.jobDone = new bool[2];
		return go;
	}

	// The charge effect played on a caster: child 0 is its anchor (SkillManager offsets by it).
	static GameObject Charge()
	{
		var go = Build.Go("Charge FX");
		// Child 0 of the charge effect, 40 px below the root, carrying the particles.
		var sparks = Build.Go("Charge Particles", go);
		sparks.transform.localPosition = new Vector3(0, -40, 0);
		Particles(sparks, 30f);
		var e = Build.Add<randomEmitterEditEffect>(sparks);
		e.velocityScaleSpeedMin = 0.2f;
		e.velocityScaleSpeedMax = 1f;
		e.emissionRateMin = 10;
		e.emissionRateMax = 40;
		e.delayRegenTimeRenderer = 6;
		e.delayRegenTimeSys = 4;

		var orbs = Build.Go("Charge Orbs", go);
		// Two orbs move from the lower corners (±40, −40) to (0, 0) and (0, 60) in half a second,
		// the second starting 0.1 s later.
		var m = Build.Add<moveToPathLoop>(orbs);
		m.getGameObjectList = new[] { Build.Sprite(orbs.transform, "Orb 1", "orb").gameObject, Build.Sprite(orbs.transform, "Orb 2", "orb").gameObject };
		m.delayGameObjectList = new[] { 0f, 0.1f };
		m.positionEnableObjectList = new[] { true, true };
		m.positionBeginGameObjectList = new[] { new Vector3(-40, -40, 0), new Vector3(40, -40, 0) };
		m.positionAnimationGameObjectList = new[] { new Vector3(0, 0, 0), new Vector3(0, 60, 0) };
		m.timeAnimationGameObjectList = new[] { 0.5f, 0.5f };
		m.cureAnimationGameObjectList = new[] { "linear", "linear" };
		return go;
	}

	static GameObject MessageBubble()
	{
		// A 120×80 bubble behind a label. Its disabled scale tween pops the whole bubble from 0.1
		// to full size in 0.2 s.
		var go = Build.Go("Message");
		var msg = Build.Add<CharacterMessage>(go);
		msg.background = Build.Sprite(go.transform, "Message Background", "bubble");
		msg.background.width = 120;
		msg.background.height = 80;
		msg.uiText = Build.Label(go.transform, "Message Text");
		msg.tweener = Off(Build.Add<TweenScale>(go));
		msg.tweener.from = new Vector3(0.1f, 0.1f, 1);
		msg.tweener.to = Vector3.one;
		msg.tweener.duration = 0.2f;
		return go;
	}

	// ---- backgrounds, one per world, with their ambient effects
	static void Background(int world)
	{
		// World 3 gives "stage003". The same code names the prefab path and its root object.
		string code = "stage" + world.ToString("000");
		Register("BattleBG/" + code, () =>
		{
			var go = Build.Go(code);
			// A full 1280×720 background under each stage root. The ambient children are added
			// after it.
			var bg = Build.Sprite2D(go.transform, "Background");
			bg.width = 1280;
			bg.height = 720;
			var t = go.transform;
			// Any world other than 1 to 4 falls to the default, a storm with a spirit.
			switch (world)
			{
				case 1:
					Fireflies(t);
					Leaves(t);
					break;
				case 2:
					Clouds(t);
					SunRays(t);
					break;
				case 3:
					Storm(t);
					Rain(t);
					break;
				case 4:
					Torches(t);
					Bird(t, "Crow");
					break;
				default:
					Storm(t);
					Bird(t, "Spirit");
					break;
			}
			return go;
		});
	}

	static void Fireflies(Transform parent)
	{
		var go = Build.Go("Fireflies", parent);
		// A single firefly is enabled at random every 0.5 to 2 s, for 0.5 to 1.5 s, anywhere
		// within ±500 px across and ±200 px up or down.
		var e = Build.Add<randomEnableEffect>(go);
		e.effectA = Build.Sprite(go.transform, "Firefly", "firefly").gameObject;
		e.randomMin = 0.5f;
		e.randomMax = 2f;
		e.playableDurationMin = 0.5f;
		e.playableDurationMax = 1.5f;
		e.randomPosXmin = -500;
		e.randomPosXmax = 500;
		e.randomPosYmin = -200;
		e.randomPosYmax = 200;
	}

	static void Leaves(Transform parent)
	{
		var go = Build.Go("Leaves", parent);
		// Leaves spawn in the upper band (y 100 to 300) across ±600 px, every 1 to 3 s.
		var e = Build.Add<randomSpawnEffect>(go);
		e.effectA = Build.Sprite(go.transform, "Leaf", "leaf").gameObject;
		e.randomMin = 1f;
		e.randomMax = 3f;
		e.playableDurationMin = 1f;
		e.playableDurationMax = 2f;
		e.randomPosXmin = -600;
		e.randomPosXmax = 600;
		e.randomPosYmin = 100;
		e.randomPosYmax = 300;
	}

	static void Clouds(Transform parent)
	{
		var go = Build.Go("Clouds", parent);
		var m = Build.Add<moveToPathLoop>(go);
		m.getGameObjectList = new[] { Build.Sprite(go.transform, "Cloud 1", "cloud").gameObject, Build.Sprite(go.transform, "Cloud 2", "cloud").gameObject };
		// The second cloud starts 4 s later. The clouds take 30 s and 40 s to cross from x = −700
		// to their end points.
		m.delayGameObjectList = new[] { 0f, 4f };
		m.positionEnableObjectList = new[] { true, true };
		m.positionBeginGameObjectList = new[] { new Vector3(-700, 250, 0), new Vector3(-700, 300, 0) };
		m.positionAnimationGameObjectList = new[] { new Vector3(0, 280, 0), new Vector3(700, 260, 0) };
		m.timeAnimationGameObjectList = new[] { 30f, 40f };
		m.cureAnimationGameObjectList = new[] { "linear", "linear" };
	}

	static void SunRays(Transform parent)
	{
		var go = Build.Go("Sun Rays", parent);
		// The two sun rays come on 1 s and 2 s in, after the 0.5 s enable delay.
		var e = Build.Add<enableTimeEffect>(go);
		e.delayEnable = 0.5f;
		e.getGameObjectList = new[] { Build.Sprite(go.transform, "Sun Ray 1", "ray").gameObject, Build.Sprite(go.transform, "Sun Ray 2", "ray").gameObject };
		e.delayGameObjectList = new[] { 1f, 2f };
	}

	static void Storm(Transform parent)
	{
		var go = Build.Go("Storm", parent);
		for (int i = 1; i <= 3; i++)
		{
			// i = 1, 2, 3 place the bolts at x = −400, 0 and 400, 200 px up.
			Build.Sprite(go.transform, "Lightning " + i, "lightning").transform.localPosition = new Vector3(-400 + 400 * (i - 1), 200, 0);
		}
		var e = Build.Add<randomEnableLightingEffect>(go);
		e.playableDurationMin = 2f;
		e.playableDurationMax = 5f;
		e.lightingEnableTime = 1000;
		e.timeActionA = 60f;
		e.destroyTime = 0f;
	}

	static void Rain(Transform parent)
	{
		var go = Build.Go("Rain", parent);
		// Heavier than the other particle effects: it starts at 100 per second and varies between
		// 60 and 150.
		Particles(go, 100f);
		var e = Build.Add<randomEmitterEditEffect>(go);
		e.velocityScaleSpeedMin = 0.5f;
		e.velocityScaleSpeedMax = 1.5f;
		e.emissionRateMin = 60;
		e.emissionRateMax = 150;
		e.delayRegenTimeRenderer = 10;
		e.delayRegenTimeSys = 8;
	}

	static void Torches(Transform parent)
	{
		var go = Build.Go("Torches", parent);
		var e = Build.Add<enableEffect>(go);
		e.delayEnable = 1f;
		e.getGameObjectList = new[] { Build.Sprite(go.transform, "Torch Left", "torch").gameObject, Build.Sprite(go.transform, "Torch Right", "torch").gameObject };
		// The smoke of the entrance clears away after a few seconds.
		var smoke = Build.Sprite(parent, "Intro Smoke", "smoke").gameObject;
		var d = Build.Add<destroyEffect>(smoke);
		d.timeActionA = 2f;
		d.destroyTime = 0.5f;
	}

	static void Bird(Transform parent, string name)
	{
		var go = Build.Go(name + " Path", parent);
		var m = Build.Add<moveToPathLoop01>(go);
		// The sprite name is the lower-cased bird name, so "Crow" uses "crow".
		m.pathObject = Build.Sprite(go.transform, name, name.ToLowerInvariant()).gameObject;
		m.width = 500;
		m.height = 250;
		m.speed = 120;
		m.timeRotate = 0.5f;
		m.rangeRotate = 20;
	}
}
