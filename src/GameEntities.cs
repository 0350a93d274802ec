/*
 * Declares the data records that the game's JSON dictionaries deserialize into, each keyed by an
 * Id through IDictionaryEntity so that GameDictionaryHolder can index it. Records that point at
 * other records hold only their ids and resolve them on demand through GameDictionaries lookups.
 * StageEntity caches its chapter, goals and dialogue after the first lookup; the other getters
 * look up again on each call. Game object records share the GameObjectEntity fields and add
 * kind-specific tuning, and locale keys are turned into text through LocaleResources. Two static
 * comparison methods order CustomizeEntity and TiterEntity lists.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameEntities {
	#region interfaces
	
	/// <summary>
	/// This is the key GameDictionaryHolder stores each deserialized entity under, so Ids must be
	/// unique within one dictionary file.
	/// </summary>
	public interface IDictionaryEntity<T> { T Id { get; set; } }
	
	#endregion
	
	#region general
	
	/// <summary>
	/// The values are explicit and not contiguous, so code must not use them as indexes into a
	/// dense array or loop over a numeric range.
	/// </summary>
	public enum ELanguage { ru_RU = 0, en_US = 1, de_DE = 3, fr_FR = 5, es_ES = 6, ko_KR = 9, zh_CN = 10, th_TH = 18 };
	
	/// <summary>
	/// A flat record of game-wide tuning values: flags, durations, score bonuses, and platform ids
	/// and keys.
	/// </summary>
	public class GlobalSettingsEntity : IDictionaryEntity<int> {
		public int Id { get; set; }
		public bool GamePrefsObscured { get; set; }
		public bool GameAsyncLoadEnabled { get; set; }
		public bool GameAutoDetectLanguage { get; set; }
		public ELanguage GameDefaultLanguage { get; set; }
		public float GameFakeLoadingTime { get; set; }
		public bool GameDemoEnabled { get; set; }
		public bool GameTutorialEnabled { get; set; }
		public long[] GameTutorialStages { get; set; }
		public string GameDefaultDialogueSpeakerHexColor { get; set; }
		public string GameDefaultDialoguePhraseHexColor { get; set; }
		public bool GameMultiTouchEnabled { get; set; }
		public float MapMarkerColoredEffectDuration { get; set; }
		public float StageNormalGravity { get; set; }
		public float StageAccelerometerCoeff { get; set; }
		public float StageAccelerometerMaxAngle { get; set; }
		public float StageParalaxOffsetX { get; set; }
		public int StageBonusScoreForUnusedAttempt { get; set; }
		public int StageBonusScoreForCollectedStar { get; set; }
		public float StageMouseClickTimeForJump { get; set; }
		public int[] StageNotifyYummiesCount { get; set; }
		public float StagePortalMinimumSpeed { get; set; }
		public float StagePortalWaitingDelay { get; set; }
		public float StageYummiesProgressDuration { get; set; }
		public float StageToyProgressDuration { get; set; }
		public float StageResultScoreDuration { get; set; }
		public float StageGamerAnimationHitMinimalSpeed { get; set; }
		public float StageCameraNormalSpeed { get; set; }
		public float StageCameraControlByHandSpeed { get; set; }
		public float StageResultMusicVolumePercent { get; set; }
		public float StageGamerAlarmTime { get; set; }
		public float TitersAnimationDuration { get; set; }
		public float TitersShowingDuration { get; set; }
		public int ComboScoreMinimumValue { get; set; }
		public int ComboScoreMultiplier { get; set; }
		public float ComboScoreTimeInSeconds { get; set; }
		public float TooltipAchievementTime { get; set; }
		public float TooltipAchievementShowingProgressPart { get; set; }
		public bool SocialNetworksEnabled { get; set; }
		public long SocialNetworksMinStage { get; set; }
		public string TwitterAppApiKey { get; set; }
		public string TwitterAppApiSecret { get; set; }
		public string TwitterAppIconLink { get; set; }
		public int TwitterPostPrice { get; set; }
		public string FacebookAppId { get; set; }
		public string FacebookAppSecret { get; set; }
		public string FacebookAppIconLink { get; set; }
		public int FacebookPostPrice { get; set; }
		public string SiteVellerexLink { get; set; }
		public string SiteFacebookLink { get; set; }
		public string SiteTwitterLink { get; set; }
		public string DownloadIOSLink { get; set; }
		public string DownloadAndroidLink { get; set; }
		public string DownloadVellerexLink { get; set; }
		public string IOSGameCenterLeaderboardId { get; set; }
		
		/// <summary>
		/// Points straight down with the magnitude of StageNormalGravity, read from
		/// GameDictionaries.GlobalSettings rather than this instance; for example, 9.8 yields (0,
		/// -9.8, 0).
		/// </summary>
		public Vector3 DefaultGravity { get { return new Vector3(0f, -1f * GameDictionaries.GlobalSettings.StageNormalGravity, 0f); } }
	}
	
	/// <summary>
	/// Resolved from stages and map markers through GameDictionaries.GetChapterById by its long Id.
	/// </summary>
	public class ChapterEntity : IDictionaryEntity<long> {
		public long Id { get; set; }
		public int Number { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}
	
	public class DemoStageEntity : IDictionaryEntity<int> {
		public int Id { get; set; }
		public long StageId { get; set; }
		public string SpriteName { get; set; }
		/// <summary>
		/// Resolves StageId through GameDictionaries on every call and caches nothing here.
		/// </summary>
		public StageEntity GetStage() { return GameDictionaries.GetStageById(StageId); }
	}
	
	public class StageEntity : IDictionaryEntity<long> {
		public long Id { get; set; }
		public int Number { get; set; }
		/// <summary>
		/// IsLast is stored as its own flag and is not derived from NextId.
		/// </summary>
		public long NextId { get; set; }
		public long ChapterId { get; set; }
		public long BackgroundId { get; set; }
		public long DialogueId { get; set; }
		public long GoalsId { get; set; }
		public string Name { get; set; }
		public float GamerSize { get; set; }
		public int StarsCountToOpen { get; set; }
		public StageObjectEntity[] StageObjects { get; set; }
		public bool IsLast { get; set; }
		
		/// <summary>
		/// Looks up NextId again on each call, unlike the cached Chapter below.
		/// </summary>
		public StageEntity GetNextStage() { return GameDictionaries.GetStageById(NextId); }
		
		private ChapterEntity chapter;
		public ChapterEntity Chapter {
			get {
				// Only a non-null result is kept, so a failed lookup is retried on each access.
				if (chapter == null) chapter = GameDictionaries.GetChapterById(ChapterId);
				return chapter;
			}
		}
		
		/// <summary>
		/// Returns the decimal string of the long Id; for example, 1002 gives "1002".
		/// </summary>
		public string GetId() { return Id.ToString(); }
		
		/// <summary>
		/// Any nonzero StarsCountToOpen counts as a bonus stage, negative values included; only 0
		/// does not.
		/// </summary>
		public bool IsBonus { get { return StarsCountToOpen != 0; } }
		
		private StageGoals _goals;
		public StageGoals GetGoals() {
			// Built once and cached whatever the lookup returned, so later changes to GoalsId are
			// not seen.
			if (_goals == null) {
				StageGoalsEntity goalsEntity = GameDictionaries.GetEntityById<long, StageGoalsEntity>(GoalsId);
				_goals = new StageGoals(Id, goalsEntity);
			}
			return _goals;
		}
		
		private List<PhraseObjectEntity> _dialogue;
		public List<PhraseObjectEntity> Dialogue {
			get {
				if (_dialogue == null) {
					// The list is cached before any check. Each error below is therefore logged
					// only once, and later calls return the same empty list.
					_dialogue = new List<PhraseObjectEntity>();
					// Ids below 1 mean the stage has no dialogue, and this returns quietly without
					// logging.
					if (DialogueId < 1) return _dialogue;
					
					DialogueObjectEntity dialogueEntity = GameDictionaries.GetDialogueObjectById(DialogueId);
					
					if (dialogueEntity == null) {
						UnityEngine.Debug.LogError(string.Format("Invalid dialog (dialogue is null!) for stage id = {0}, dialog id = {1}", Id, DialogueId));
						return _dialogue;
					}
					
					if (dialogueEntity.Phrases == null) {
						UnityEngine.Debug.LogError(string.Format("Invalid dialog (phrases is null!) for stage id = {0}, dialog id = {1}", Id, DialogueId));
						return _dialogue;
					}
					
					if (dialogueEntity.Phrases.Length == 0) {
						UnityEngine.Debug.LogError(string.Format("Invalid dialog (dialogue exists, but phrases count is 0!) for stage id = {0}, dialog id = {1}", Id, DialogueId));
						return _dialogue;
					}
					
					// Copies the phrase references into the new list, in Phrases order; the phrase
					// objects themselves stay shared with the dialogue entity.
					foreach(PhraseObjectEntity entity in dialogueEntity.Phrases)
						_dialogue.Add(entity);
				}
				return _dialogue;
			}
		}
		
		/// <summary>
		/// Reading this forces the Dialogue getter, so the first call performs the lookup and any
		/// logging.
		/// </summary>
		public bool HasDialogue { get { return Dialogue.Count != 0; } }
	}
	
	
	
	/// <summary>
	/// Holds raw goal data; StageEntity.GetGoals wraps it, together with the stage Id, in a
	/// StageGoals object.
	/// </summary>
	public class StageGoalsEntity : IDictionaryEntity<long> {
		public long Id { get; set; }
		public int[] YummiesByStar { get; set; }
		public long[] Toys { get; set; }
		public int StarsCountMinimum { get; set; }
		public int AttemptsCount { get; set; }
	}
	
	/// <summary>
	/// Places one object inside a stage: GetPosition turns X and Y into a point on the z = 0 plane,
	/// and Rotation is kept separately.
	/// </summary>
	public class StageObjectEntity {
		public float X { get; set; }
		public float Y { get; set; }
		public float Rotation { get; set; }
		public long GameObjectEntityId { get; set; }
		public Vector3 GetPosition() { return new Vector3(X, Y, 0); }
	}
	
	#endregion
	
	#region gameobjects
	
	/// <summary>
	/// Links a chapter and a stage by id and carries two positions: one from X and Y, and one from
	/// ColoredX and ColoredY for the texture named in ColoredTextureName.
	/// </summary>
	public class MapMarkerEntity : GameObjectEntity {
		public string ColoredTextureName { get; set; }
		public long ChapterId { get; set; }
		public long StageId { get; set; }
		public float X { get; set; }
		public float Y { get; set; }
		public float ColoredX { get; set; }
		public float ColoredY { get; set; }
		
		/// <summary>
		/// Both lookups run on each call; no copy is cached, unlike StageEntity.Chapter.
		/// </summary>
		public StageEntity GetStage() { return GameDictionaries.GetStageById(StageId); }
		public ChapterEntity GetChapter() { return GameDictionaries.GetChapterById(ChapterId); }
		public Vector3 GetPosition() { return new Vector3(X, Y, 0); }
		public Vector3 GetColoredTexturePosition() { return new Vector3(ColoredX, ColoredY, 0); }
	}
	
	// базовый геймобъект
	public class GameObjectEntity : IDictionaryEntity<long> {
		/// <summary>
		/// Holds the fields common to every placeable object kind; the subclasses below only add
		/// kind-specific data, so code handling a plain GameObjectEntity sees just these.
		/// </summary>
		public long Id { get; set; }
		public string PrefabName { get; set; }
		public string GameDesignName { get; set; }
		public string SoundNameForCollision { get; set; }
		public long MovableModificatorId { get; set; }
		public long RotatableModificatorId { get; set; }
	}
	
	// фон (любая декорация)
	public class BackgroundObjectEntity : GameObjectEntity {
	}
	
	// непроходимая стена
	public class BarrierObjectEntity : GameObjectEntity {
	}
	
	// объект, который мигает
	public enum EBlinkState { VISIBLE = 0, BLINKING_TO_VISIBLE = 1, INVISIBLE = 2, BLINKING_TO_INVISIBLE = 3 }
	
	public class BlinkObjectEntity : GameObjectEntity {
		public EBlinkState blinkState { get; set; }
		public float VisibleTime { get; set; }
		public float BlinkTime { get; set; }
		public float InvisibleTime { get; set; }
	}
	
	// проходимый объект
	public class PortalObjectEntity : GameObjectEntity {
		public PositionEntity EntrancePosition { get; set; }
		public float EntranceAngle { get; set; }
		public PositionEntity ExitPosition { get; set; }
		public float ExitAngle { get; set; }
	}
	
	public class UniqueObjectEntity : GameObjectEntity {
		public string UniqueData { get; set; }
	}
	
	// объект с шарниром
	public class HingeObjectEntity : GameObjectEntity {
		public float Mass { get; set; }
	}
	
	// генератор, который спавнит другие объекты
	public class GeneratorObjectEntity : GameObjectEntity {
		/// <summary>
		/// Prefabs holds names rather than ids, like PrefabName but unlike the long links used
		/// elsewhere in this file.
		/// </summary>
		public string[] Prefabs { get; set; }
		public float ScatterInterval { get; set; }
		public float ScatterAngle { get; set; }
		public float LifeTime { get; set; }
		public float DestroyTime { get; set; }
	}
	
	// объект, в который можно врезаться лбом
	public class UsableObjectEntity : GameObjectEntity {
		public string LocaleNameKey { get; set; }
		public string LocaleDescKey { get; set; }
		public string SpriteName { get; set; }
		public bool IsToy { get; set; }
		public bool IsHidingInCollections { get; set; }
		public int Score { get; set; }
		public int Money { get; set; }
		public long CustomizeId { get; set; }
		public long Skill { get; set; }
		public float TimeToDestroyInSeconds { get; set; }
		/// <summary>
		/// Both text getters look up their key through LocaleResources on every call, and nothing
		/// is cached.
		/// </summary>
		public string GetName() { return LocaleResources.GetStringByName(LocaleNameKey); }
		public string GetDescription() { return LocaleResources.GetStringByName(LocaleDescKey); }
		/// <summary>
		/// CustomizeId and Skill count as present only above 0, so 0 or a negative id means none;
		/// GetCustomize does not check this before its lookup.
		/// </summary>
		public bool HasCustomizes() { return CustomizeId > 0; }
		public CustomizeEntity GetCustomize() { return GameDictionaries.GetCustomizeById(CustomizeId); }
		public bool HasSkill() { return Skill > 0; }
	}
	
	public enum ESkillType { ROCKET, ANTI_GRAVITY }
	
	public class SkillEntity : IDictionaryEntity<long> {
		public long Id { get; set; }
		public ESkillType SkillType { get; set; }
		public string GameDesignName { get; set; }
		/// <summary>
		/// UniqueData is a free-form string, here and in UniqueObjectEntity, and this record does
		/// not parse it.
		/// </summary>
		public string UniqueData { get; set; }
	}
	
	// достижения
	public enum EAchievementType {
		COLLECT_BONUS_BASKETS,
		COLLECT_YUMMIES,
		COLLECT_TOYS,
		COMPLETED_ALL_STAGES_STARS,
		COMPLETED_CHAPTER,
		STAGE_JUMPS,
		STAGE_JUMP_OUT
	}
	
	// за что нужно получать - за каждую сессию или накопительно
	public enum EAchievementMode {
		SESSION,
		PROGRESSIVE
	}
	
	/// <summary>
	/// GetId turns the int Id into its decimal string; for example, 12 becomes "12".
	/// </summary>
	public class AchievementEntity :  IDictionaryEntity<int> {
		public int Id { get; set; }
		public string GameDesignName { get; set; }
		public string IOSGameCenterId { get; set; }
		public string SteamId { get; set; }
		public string SpriteName { get; set; }
		public long TargetId { get; set; }
		public int TargetCount { get; set; }
		public EAchievementType AchType { get; set; }
		public int PrizeMoney { get; set; }
		public string LocaleKeyName { get; set; }
		public string LocaleKeyDesc { get; set; }
		public bool IsEnabled { get; set; }
		public string GetId() { return Id.ToString(); }
	}
	
	public class BasketObjectEntity : GameObjectEntity {
		public int Score { get; set; }
	}
	
	/// <summary>
	/// Serves as portal entrance and exit points and as the base of WaypointEntity; GetPosition
	/// puts it on the z = 0 plane.
	/// </summary>
	public class PositionEntity {
		public float X { get; set; }
		public float Y { get; set; }
		public Vector3 GetPosition() { return new Vector3(X, Y, 0); }
	}
	
	/// <summary>
	/// Adds per-point Speed, Time, Delay and Angle, which GetWaypoints passes to WaypointObject in
	/// that order after the position.
	/// </summary>
	public class WaypointEntity : PositionEntity {
		public float Speed { get; set; }
		public float Time { get; set; }
		public float Delay { get; set; }
		public float Angle { get; set; }
	}
	
	public class SpriteEntity : IDictionaryEntity<long> {
		public long Id { get; set; }
		public string SpriteName { get; set; }
	}
	
	#endregion
	
	#region modificators
	
	/// <summary>
	/// Common base that gives every modificator record a long Id.
	/// </summary>
	public class ModificatorEntity : IDictionaryEntity<long> {
		public long Id { get; set; }
	}
	
	// модификатор для движения по точкам
	public class MovableModificatorEntity : ModificatorEntity {
		public WaypointEntity[] Waypoints { get; set; }
		/// <summary>
		/// The three enum fields each pick one of the two-value enums below; this record only
		/// stores the choice.
		/// </summary>
		public EMovingCoordsType CoordsType { get; set; }
		public float Speed { get; set; }
		public float Time { get; set; }
		public float Delay { get; set; }
		public EMovingType MovingType { get; set; }
		public EMovableType MovableType { get; set; }
		
		/// <summary>
		/// Builds a fresh list on each call, with one WaypointObject per entry in order. Waypoints
		/// must not be null, and Vector3(x, y) leaves z at 0.
		/// </summary>
		public List<WaypointObject> GetWaypoints() {
			List<WaypointObject> waypoints = new List<WaypointObject>();
			for (int i = 0; i < Waypoints.Length; i++) {
				WaypointEntity waypointEntity = Waypoints[i];
				Vector3 pos = new Vector3(waypointEntity.X, waypointEntity.Y);
				waypoints.Add(new WaypointObject(pos, waypointEntity.Speed, waypointEntity.Time, waypointEntity.Delay, waypointEntity.Angle));
			}
			return waypoints;
		}
	}
	
	
	public enum EMovingCoordsType { ABSOLUTE = 0, RELATIVE = 1 };
	
	public enum EMovableType { SPEED = 0, TIME = 1 };
	
	public enum EMovingType { LINEAR = 0, DAMPED = 1 };
	
	// модификатор, вращающий объект
	public class RotatableModificatorEntity : ModificatorEntity {
		public float Speed { get; set; }
		public float AngleOffset { get; set; }
		public float Delay { get; set; }
		public ERotatingType RotatingType { get; set; }
	}
	
	public enum ERotatingType { CLOCKWISE = 0, COUNTERCLOCKWISE = 1 };
	
	// трамплин
	public class TrampolineObjectEntity : GameObjectEntity {
		public float JumpForce { get; set; }
		public float DelayBetweenForceInSeconds { get; set;  }
	}
	
	// обучение
	public class TutorialObjectEntity : GameObjectEntity {
		public string[] LocaleNameKeys { get; set; }
	}
	
	#endregion
	
	#region dialogue
	
	public enum ESpeakerSide { LEFT, RIGHT }
	
	/// <summary>
	/// One dialogue line; StageEntity.Dialogue returns these in the order they appear in Phrases.
	/// </summary>
	public class PhraseObjectEntity {
		public string SpeakerNameKey { get; set; }
		public string SpeakerSpriteName { get; set; }
		public ESpeakerSide SpeakerSide { get; set; }
		public string PhraseNameKey { get; set; }
		public string SpeakerHexColor { get; set; }
		public string PhraseHexColor { get; set; }
		public string SpeakerSoundName { get; set; }
	}
	
	/// <summary>
	/// Phrases may arrive null or empty; StageEntity.Dialogue logs both cases and falls back to an
	/// empty list.
	/// </summary>
	public class DialogueObjectEntity : IDictionaryEntity<long> {
		public long Id { get; set; }
		public PhraseObjectEntity[] Phrases { get; set; }
	}
	
	#endregion
	
	#region tooltips
	
	public class TooltipEntity : GameObjectEntity {
		public string RoutedEvent { get; set; }
	}
	
	#endregion
	
	#region sounds
	
	public class AudioEntity : GameObjectEntity {
		public string Name { get; set; }
		public float Length { get; set; }
	}
	
	public class SoundEntity : AudioEntity {
		public string RoutedEvent { get; set; }
	}
	
	public class MusicEntity : AudioEntity {
		/// <summary>
		/// Holds GlobalSequence.GlobalStateIds values directly rather than ids of records in this
		/// file.
		/// </summary>
		public GlobalSequence.GlobalStateIds[] GlobalStates { get; set; }
	}
	#endregion
	
	#region customizes
	
	public enum ECustomizeType { HEAD, EYE, NOSE }
	
	/// <summary>
	/// Carries two placements: X, Y and OrderPriority, plus a Dummy set with its own sprite,
	/// position and priority.
	/// </summary>
	public class CustomizeEntity : GameObjectEntity {
		public string DummySpriteName { get; set; }
		public float DummyX { get; set; }
		public float DummyY { get; set; }
		public int DummyPriority { get; set; }
		public string LocaleNameKey { get; set; }
		public bool IsEnabled { get; set; }
		public int PriceMoney { get; set; }
		
		public ECustomizeType Type { get; set; }
		public float X { get; set; }
		public float Y { get; set; }
		public int OrderPriority { get; set; }
		
		public string GetId() { return Id.ToString(); }
		public string GetName() { return LocaleResources.GetStringByName(LocaleNameKey); }
		public Vector3 GetPosition() { return new Vector3(X, Y, 0); }
		public Vector3 GetDummyPosition() { return new Vector3(DummyX, DummyY, 0); }
		
		/// <summary>
		/// Sorts ascending by OrderPriority and breaks ties by localized name with
		/// string.CompareTo. For example, priorities 2 and 5 give -3, so x sorts first. The
		/// signature fits Comparison for List.Sort.
		/// </summary>
		public static int SortByOrderPriority(CustomizeEntity x, CustomizeEntity y) {
			int delta = x.OrderPriority - y.OrderPriority;
			if (delta != 0) return delta;
			return x.GetName().CompareTo(y.GetName());
		}
	}
	#endregion
	
	#region titers
	
	public class TiterEntity : IDictionaryEntity<long> {
		public long Id { get; set; }
		public int OrderPriority { get; set; }
		public string LocaleJobKey { get; set; }
		public string LocalePersonKey { get; set; }
		public string LocaleCustomKey { get; set; }
		
		public string GetPersonName() { return LocaleResources.GetStringByName(LocalePersonKey); }
		public string GetJobName() { return LocaleResources.GetStringByName(LocaleJobKey); }
		public string GetCustomName() { return LocaleResources.GetStringByName(LocaleCustomKey); }
		
		public static int SortByOrderPriority(TiterEntity x, TiterEntity y) {
			// Sorts the opposite way to the customize sort, so higher OrderPriority comes first: x
			// = 1 and y = 4 give 3, so y sorts ahead. Equal priorities fall back to the localized
			// job name, ascending.
			int delta = y.OrderPriority - x.OrderPriority;
			if (delta != 0) return delta;
			return x.GetJobName().CompareTo(y.GetJobName());
		}
	}
	
	#endregion
	
	
	/// <summary>
	/// A plain record pairing a locale key with an image path; its Id is an int, unlike the long
	/// ids of stage and object records.
	/// </summary>
	public class LoadingTooltipEntity : IDictionaryEntity<int> {
		public int Id { get; set; }
		public string LocaleKey { get; set; }
		public string ImagePath { get; set; }
	}
}
