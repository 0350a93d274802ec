/*
 * Loads game data tables from JSON text assets under a Resources "Dictionaries" folder into one
 * holder per entity type, then derives lookup collections from them. LoadDictionaries registers
 * the holders, keyed by the entity type's short name, and must run before BuildDictionaries, whose
 * builders read every table through GetAllDictionaryObjects. The builders clear and refill shared
 * static lists and maps: achievements by type, sounds and tooltips by routed event, music by
 * global state, stage and toy lists, usables by id, and customizes by stage and by usable. Most
 * getters either scan a fresh copy of a table linearly or read one of the derived collections, and
 * return null or an empty list when nothing matches.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using static GameEntities;

public static class GameDictionaries {

	/// <summary>
	/// Holders keyed by the name from GetNameByDictionaryType, so each entity type can be
	/// registered once, whatever its ID type.
	/// </summary>
	private static readonly Dictionary<string, IDictionaryHolder> dictionaries = new Dictionary<string, IDictionaryHolder>();
	/// <summary>
	/// Set at the end of LoadDictionaries so that later calls return at once instead of logging a
	/// duplicate error for every type.
	/// </summary>
	private static bool initialized = false;

	/// <summary>
	/// Upper bound on random draws in GetNextLoadingTooltip while it tries to avoid repeating the
	/// previous tooltip.
	/// </summary>
	private const int FIND_LOADING_TOOLTIP_ATTEMPTS = 10;

	/// <summary>
	/// Cache for the GlobalSettings property; it stays null until that property is first read.
	/// </summary>
	private static GlobalSettingsEntity globalSettings;

	/// <summary>
	/// The public collections below are readonly references that the Build methods clear and refill
	/// in place, so references held elsewhere keep seeing current contents.
	/// </summary>
	public static readonly Dictionary<EAchievementType, List<AchievementEntity>> achievementDictionary = new Dictionary<EAchievementType, List<AchievementEntity>>();
	public static readonly List<AchievementEntity> achievements = new List<AchievementEntity>();

	/// <summary>
	/// Ids of every customize that BuildCustomizes found on a usable placed in some stage; read by
	/// IsCustomizeInGift.
	/// </summary>
	private static readonly List<long> customizesInGifts = new List<long>();
	private static readonly Dictionary<long, List<CustomizeEntity>> customizesByUsable = new Dictionary<long, List<CustomizeEntity>>();
	private static readonly Dictionary<long, List<CustomizeEntity>> customizesByStage = new Dictionary<long, List<CustomizeEntity>>();
	private static readonly Dictionary<long, List<UsableObjectEntity>> usablesWithCustomizesByStage = new Dictionary<long, List<UsableObjectEntity>>();

	public static readonly List<DemoStageEntity> demoStages = new List<DemoStageEntity>();
	public static readonly List<StageEntity> stages = new List<StageEntity>();
	public static readonly List<UsableObjectEntity> toys = new List<UsableObjectEntity>();
	public static readonly List<UsableObjectEntity> toysInCollections = new List<UsableObjectEntity>();
	public static readonly Dictionary<GlobalSequence.GlobalStateIds, List<MusicEntity>> musicByGlobalStateDictionary = new Dictionary<GlobalSequence.GlobalStateIds, List<MusicEntity>>();
	public static readonly Dictionary<RoutedEvent, SoundEntity> soundsByEventDictionary = new Dictionary<RoutedEvent, SoundEntity>();
	public static readonly Dictionary<RoutedEvent, TooltipEntity> tooltips = new Dictionary<RoutedEvent, TooltipEntity>();
	public static readonly List<LoadingTooltipEntity> loadingTooltips = new List<LoadingTooltipEntity>();
	/// <summary>
	/// Index into loadingTooltips of the tooltip last returned; -1 means none has been returned
	/// yet.
	/// </summary>
	private static int prevLoadingTooltipIdx = -1;

	/// <summary>
	/// Usables by Id, filled by BuildUsables; BuildCustomizes and IsUsable read it.
	/// </summary>
	private static Dictionary<long, UsableObjectEntity> usables = new Dictionary<long, UsableObjectEntity>();

	public static void LoadDictionaries() {
		if (initialized) {
			return;
        }

        // Global settings, achievements, loading tooltips and demo stages are registered with int
        // IDs and the rest with long; every later GetDictionary or GetAllDictionaryObjects call
        // must use the same ID type.
        InitDictionary<int, GlobalSettingsEntity>();
        InitDictionary<long, ChapterEntity>();
        InitDictionary<long, StageEntity>();
		InitDictionary<long, StageGoalsEntity>();
        InitDictionary<long, MapMarkerEntity>();
        InitDictionary<long, SpriteEntity>();
		InitDictionary<long, SkillEntity>();
		InitDictionary<int, AchievementEntity>();
		InitDictionary<long, DialogueObjectEntity>();
		InitDictionary<long, TiterEntity>();
		InitDictionary<int, LoadingTooltipEntity>();
		InitDictionary<long, BackgroundObjectEntity>();
		InitDictionary<long, UsableObjectEntity>();
		InitDictionary<long, BasketObjectEntity>();
		InitDictionary<long, BarrierObjectEntity>();
		InitDictionary<long, HingeObjectEntity>();
		InitDictionary<long, PortalObjectEntity>();
		InitDictionary<long, UniqueObjectEntity>();
		InitDictionary<long, TrampolineObjectEntity>();
		InitDictionary<long, GeneratorObjectEntity>();
		InitDictionary<long, TutorialObjectEntity>();
		InitDictionary<long, BlinkObjectEntity>();
		InitDictionary<long, TooltipEntity>();
		InitDictionary<long, SoundEntity>();
		InitDictionary<long, MusicEntity>();
		InitDictionary<long, CustomizeEntity>();
		InitDictionary<int, DemoStageEntity>();
		InitDictionary<long, RotatableModificatorEntity>();
		InitDictionary<long, MovableModificatorEntity>();

        initialized = true;
	}

	/// <summary>
	/// Rebuilds every derived collection from the loaded tables and has no guard, so it can be
	/// called again. BuildUsables must precede BuildCustomizes, which reads the usables map through
	/// IsUsable; before LoadDictionaries every table reads as an empty list.
	/// </summary>
	public static void BuildDictionaries() {
		BuildTooltips();
		BuildLoadingTooltips();
		BuildAchivements();
		BuildSounds();
		BuildMusic();
		BuildDemoStages();
		BuildUsables();
		BuildCustomizes();
	}

	private static void InitDictionary<ID, ENTITY>() where ENTITY : IDictionaryEntity<ID> {
		// The key is the entity's short type name, so a second registration of the same entity
		// type is logged and ignored, even with another ID type.
		if (!dictionaries.ContainsKey(GetNameByDictionaryType(typeof(ENTITY)))) {
			dictionaries.Add(GetNameByDictionaryType(typeof(ENTITY)), new GameDictionaryHolder<ID, ENTITY>());
			// Parsing is delegated to the holder; it receives string.Empty when no text asset
			// exists for the type.
			GetDictionary<ID, ENTITY>().InitDictionaryJSON(GetJson<ENTITY>());
		} else {
			Debug.LogError(string.Format("Trying add duplicate game entities dictionary for type = {0}. Ignoring this action", typeof(ENTITY)));
		}
	}

	private static string GetJson<T>() {
		TextAsset asset = Resources.Load<TextAsset>("Dictionaries/" + GetNameByDictionaryType(typeof(T)));
		if (asset != null)
		{
			return asset.text;
		}
		return string.Empty;
	}

	/// <summary>
	/// The holder is stored without its ID type, so asking with a different ID type than it was
	/// registered with makes the as-cast yield null, and nothing is logged.
	/// </summary>
	public static GameDictionaryHolder<ID, ENTITY> GetDictionary<ID, ENTITY>() where ENTITY : IDictionaryEntity<ID> {
		string typeKey = GetNameByDictionaryType(typeof(ENTITY));
		if (dictionaries.ContainsKey(typeKey)) {
			return dictionaries[typeKey] as GameDictionaryHolder<ID, ENTITY>;
		} else {
			Debug.LogError(string.Format("Dictionary not found for key = {0}, value = {1}", typeof(ID), typeof(ENTITY)));
			return null;
		}
	}

	public static List<ENTITY> GetAllDictionaryObjects<ID, ENTITY>() where ENTITY : IDictionaryEntity<ID>, new() {
		if (dictionaries.ContainsKey(GetNameByDictionaryType(typeof(ENTITY)))) {
			GameDictionaryHolder<ID, ENTITY> dictionary = dictionaries[GetNameByDictionaryType(typeof(ENTITY))] as GameDictionaryHolder<ID, ENTITY>;
			// ToList copies the values into a new list each call, so callers may filter or sort it
			// without changing the table.
			return dictionary.dictionary.Values.ToList();
		} else {
			Debug.LogError("Dict not contain " + typeof(ENTITY));
			return new List<ENTITY>();
		}
	}

	/// <summary>
	/// Entities are nested types, whose full name has the form Outer+Inner, so the part after '+'
	/// becomes the key and the resource file name. A type that is not nested exactly one level down
	/// gives an error log and an empty name.
	/// </summary>
	public static string GetNameByDictionaryType(System.Type type) {
		string[] names = type.ToString().Split(new char[] { '+' });
		if (names.Length != 2) {
			Debug.LogError("fileName error length=" + names.Length);
			return string.Empty;
		}
		return names[1];
	}

	public static GlobalSettingsEntity GlobalSettings {
		get {
			if (globalSettings == null) {
				// First throws InvalidOperationException if the settings table has no entries; the
				// first entry is cached and later reads never look at the table again.
				globalSettings = GetAllDictionaryObjects<int, GlobalSettingsEntity>().First();
			}
			return globalSettings;
		}
	}

    /// <summary>
    /// Any stage in a chapter whose Number is above 1 counts as far enough; only chapter-1 stages
    /// compare their own Number. Example: chapter 1, stage 3, index 5 gives false; chapter 2, stage
    /// 1 gives true. An unknown stage or one with no chapter gives false.
    /// </summary>
    public static bool IsStageMoreOrEqualsThen(long stageId, long index) {
		StageEntity stage = GetStageById(stageId);
		if (stage == null || stage.Chapter == null) {
			return false;
        }

        if (stage.Chapter.Number > 1) {
			return true;
        }

		return stage.Number >= index;
    }

    /// <summary>
    /// The lookups below scan a fresh copy of the whole table in order and return the first entity
    /// whose Id matches, or null.
    /// </summary>
    public static ChapterEntity GetChapterById(long id) {
		foreach (ChapterEntity chapter in GetAllDictionaryObjects<long, ChapterEntity>()) {
			if (chapter.Id == id) {
				return chapter;
			}
		}
		return null;
	}

	public static ChapterEntity GetChapterByNumber(int number) {
		foreach (ChapterEntity chapter in GetAllDictionaryObjects<long, ChapterEntity>()) {
			if (chapter.Number == number) {
				return chapter;
			}
		}
		return null;
	}

	public static StageEntity GetStageById(long id) {
		foreach (StageEntity stage in GetAllDictionaryObjects<long, StageEntity>()) {
			if (stage.Id == id) {
				return stage;
			}
		}
		return null;
	}

	public static StageEntity GetLastStage() {
		return GetAllDictionaryObjects<long, StageEntity>().Find(x => x.IsLast);
	}

	public static StageEntity GetFirstStage() {
		foreach (StageEntity stage in GetAllDictionaryObjects<long, StageEntity>()) {
			// ChapterId is compared with 1, not the chapter's Number.
			if (stage.ChapterId == 1 && stage.Number == 1) {
				return stage;
			}
		}
		return null;
	}

	public static List<StageEntity> GetAllBonusStages() {
		return GetAllDictionaryObjects<long, StageEntity>().FindAll(x => x.IsBonus);
	}

	public static StageEntity GetNextStageByParentId(long stageId) {
		StageEntity stage = GetStageById(stageId);
		if (stage != null) {
			return stage.GetNextStage();
		}
		return null;
	}

	public static StageEntity GetParentStageById(long stageId) {
		StageEntity stage = GetStageById(stageId);
		if (stage != null) {
			// The first stage whose NextId points at stageId is taken as its parent; the search
			// only runs when stageId is a known stage.
			return GetAllDictionaryObjects<long, StageEntity>().Find(x => x.NextId == stageId);
		}
		return null;
	}

	public static List<StageEntity> GetStagesByChapterId(long chapterId) {
		List<StageEntity> stages = GetAllDictionaryObjects<long, StageEntity>().FindAll(x => x.ChapterId == chapterId);
		// Subtracting y from x sorts by Number in descending order, so the highest stage number
		// comes first.
		stages.Sort((x, y) => y.Number - x.Number);
		return stages;
	}

	public static List<MapMarkerEntity> GetMapMarkersByChapterId(long chapterId) {
		List<MapMarkerEntity> markers = GetAllDictionaryObjects<long, MapMarkerEntity>().FindAll(x => x.ChapterId == chapterId);
		// Sorted by StageId in descending order, using the difference of the two ids cast to int.
		markers.Sort((x, y) => (int)(y.StageId - x.StageId));
		return markers;
	}

	public static MovableModificatorEntity GetMovableModificatorById(long id) {
		foreach (MovableModificatorEntity modificator in GetAllDictionaryObjects<long, MovableModificatorEntity>()) {
			if (modificator.Id == id) {
				return modificator;
			}
		}
		return null;
	}

	public static RotatableModificatorEntity GetRotatableModificatorById(long id) {
		foreach (RotatableModificatorEntity modificator in GetAllDictionaryObjects<long, RotatableModificatorEntity>()) {
			if (modificator.Id == id) {
				return modificator;
			}
		}
		return null;
	}

	public static HingeObjectEntity GetHingeObjectById(long id) {
		foreach (HingeObjectEntity hinge in GetAllDictionaryObjects<long, HingeObjectEntity>()) {
			if (hinge.Id == id) {
				return hinge;
			}
		}
		return null;
	}

	public static PortalObjectEntity GetPortalObjectById(long id) {
		foreach (PortalObjectEntity portal in GetAllDictionaryObjects<long, PortalObjectEntity>()) {
			if (portal.Id == id) {
				return portal;
			}
		}
		return null;
	}

	public static TrampolineObjectEntity GetTrampolineObjectById(long id) {
		foreach (TrampolineObjectEntity trampoline in GetAllDictionaryObjects<long, TrampolineObjectEntity>()) {
			if (trampoline.Id == id) {
				return trampoline;
			}
		}
		return null;
	}

	public static TutorialObjectEntity GetTutorialTextObjectById(long id) {
		foreach (TutorialObjectEntity tutorial in GetAllDictionaryObjects<long, TutorialObjectEntity>()) {
			if (tutorial.Id == id) {
				return tutorial;
			}
		}
		return null;
	}

	public static DialogueObjectEntity GetDialogueObjectById(long id){
		foreach(DialogueObjectEntity dialogue in GetAllDictionaryObjects<long, DialogueObjectEntity>()){
			if(dialogue.Id == id){
				return dialogue;
			}
		}
		return null;
	}

	public static UniqueObjectEntity GetUniqueObjectEntity(long id) {
		foreach (UniqueObjectEntity unique in GetAllDictionaryObjects<long, UniqueObjectEntity>()) {
			if (unique.Id == id) {
				return unique;
			}
		}
		return null;
	}

	public static BlinkObjectEntity GetBlinkObjectEntity(long id) {
		foreach (BlinkObjectEntity blink in GetAllDictionaryObjects<long, BlinkObjectEntity>()) {
			if (blink.Id == id) {
				return blink;
			}
		}
		return null;
	}

	public static GeneratorObjectEntity GetGeneratorObjectEntity(long id) {
		foreach (GeneratorObjectEntity generator in GetAllDictionaryObjects<long, GeneratorObjectEntity>()) {
			if (generator.Id == id) {
				return generator;
			}
		}
		return null;
	}

	public static UsableObjectEntity GetUsableObjectById(long id) {
		foreach (UsableObjectEntity usable in GetAllDictionaryObjects<long, UsableObjectEntity>()) {
			if (usable.Id == id) {
				return usable;
			}
		}
		return null;
	}

	public static BarrierObjectEntity GetBarrierObjectById(long id) {
		foreach (BarrierObjectEntity barrier in GetAllDictionaryObjects<long, BarrierObjectEntity>()) {
			if (barrier.Id == id) {
				return barrier;
			}
		}
		return null;
	}

	public static BasketObjectEntity GetBasketObjectById(long id) {
		foreach (BasketObjectEntity basket in GetAllDictionaryObjects<long, BasketObjectEntity>()) {
			if (basket.Id == id) {
				return basket;
			}
		}
		return null;
	}

	public static BackgroundObjectEntity GetBackgroundById(long id) {
		foreach (BackgroundObjectEntity background in GetAllDictionaryObjects<long, BackgroundObjectEntity>()) {
			if (background.Id == id) {
				return background;
			}
		}
		return null;
	}

	public static SpriteEntity GetSpriteById(long id){
		foreach(SpriteEntity sprite in GetAllDictionaryObjects<long, SpriteEntity>()){
			if(sprite.Id == id){
				return sprite;
			}
		}
		return null;
    }

	public static CustomizeEntity GetCustomizeById(long id){
		foreach(CustomizeEntity customize in GetAllDictionaryObjects<long, CustomizeEntity>()){
			if(customize.Id == id){
				return customize;
			}
		}
		return null;
    }

    /// <summary>
    /// Generic form of the scans above; it compares with Equals and returns default(ENTITY), which
    /// is null for class entities, when nothing matches.
    /// </summary>
    public static ENTITY GetEntityById<ID, ENTITY>(ID id) where ENTITY : IDictionaryEntity<ID>, new() {
		foreach (ENTITY entity in GetAllDictionaryObjects<ID, ENTITY>()) {
			if (entity.Id.Equals(id)) {
				return entity;
			}
		}
		return default(ENTITY);
	}

    /// <summary>
    /// Barriers are searched first, then usables, then baskets, and the first PrefabName match
    /// wins, so a name shared across tables resolves to the barrier.
    /// </summary>
    public static GameObjectEntity GetGameObjectByPrefabName(string prefabName) {
        foreach (GameEntities.BarrierObjectEntity barrier in GetAllDictionaryObjects<long, BarrierObjectEntity>()) {
            if (barrier.PrefabName == prefabName) {
                return barrier;
            }
        }
        foreach (GameEntities.UsableObjectEntity usable in GetAllDictionaryObjects<long, UsableObjectEntity>()) {
            if (usable.PrefabName == prefabName) {
                return usable;
            }
        }
        foreach (GameEntities.BasketObjectEntity basket in GetAllDictionaryObjects<long, BasketObjectEntity>()) {
            if (basket.PrefabName == prefabName) {
                return basket;
            }
        }

        return null;
    }

    public static List<StageEntity> GetStagesByToy(UsableObjectEntity usable) {
		if (usable == null) {
			return new List<StageEntity>();
		}
		return GetStagesByToy(usable.Id);
	}

	public static List<StageEntity> GetStagesByToy(long usableId) {
		List<StageEntity> result = new List<StageEntity>();
		// Reads the stages list filled by BuildDemoStages, so it returns nothing until
		// BuildDictionaries has run.
		foreach (StageEntity stage in stages) {
			StageGoals goals = stage.GetGoals();
			if (goals != null && goals.Toys != null) {
				foreach (long toyId in goals.Toys) {
					if (toyId == usableId) {
						// A stage is added once per matching entry in its goals, so a stage
						// listing the toy twice appears twice in the result.
						result.Add(stage);
					}
				}
			}
		}
		return result;
	}

	public static int GetTotalToyCountInAllStages(UsableObjectEntity usable) {
		// Counts the matching goal entries from GetStagesByToy, including repeats within a stage;
		// a null usable gives 0.
		return GetStagesByToy(usable).Count;
	}

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so index stays between 0 and Count - 1.
    /// </summary>
    public static long GetRandomUsableWithToy() {
		// Filters the table itself rather than the toys list, so it works before
		// BuildDictionaries. At least one toy is needed, or indexing entry 0 of the empty list
		// throws ArgumentOutOfRangeException.
		List<UsableObjectEntity> allToys = new List<UsableObjectEntity>();
		foreach (UsableObjectEntity usable in GetAllDictionaryObjects<long, UsableObjectEntity>()) {
			if (usable.IsToy) {
				allToys.Add(usable);
			}
		}
		int index = UnityEngine.Random.Range(0, allToys.Count);
		return allToys[index].Id;
	}

    /// <summary>
    /// The list and the per-type map are cleared here. Disabled achievements are left out of both
    /// collections.
    /// </summary>
    private static void BuildAchivements() {
		achievementDictionary.Clear();
		achievements.Clear();
		// Reads the int-keyed achievement table and keeps only enabled entries.
		List<AchievementEntity> enabledAchievements = GetAllDictionaryObjects<int, AchievementEntity>().FindAll(x => x.IsEnabled);
		foreach (AchievementEntity achievement in enabledAchievements) {
			achievements.Add(achievement);

			// Each achievement type maps to its achievements in the order they were read.
			if (!achievementDictionary.ContainsKey(achievement.AchType)) {
				achievementDictionary.Add(achievement.AchType, new List<AchievementEntity>() { achievement });
			} else {
				achievementDictionary[achievement.AchType].Add(achievement);
			}
		}
	}

	public static List<AchievementEntity> GetAchievementsByType(EAchievementType achType){
		// When the type is present this returns the stored list itself, so changes made by the
		// caller show up in later calls.
		return achievementDictionary.ContainsKey(achType) ? achievementDictionary[achType] : new List<AchievementEntity>();
	}

    private static void BuildCustomizes() {
		customizesByUsable.Clear();
        customizesByStage.Clear();
        usablesWithCustomizesByStage.Clear();

        // Walks every object placed in every stage; only objects whose GameObjectEntityId is a key
        // in the usables map, that have customizes and a non-null GetCustomize result, are
        // recorded.
        foreach (StageEntity stage in GetAllDictionaryObjects<long, StageEntity>()) {
            foreach (StageObjectEntity stageObject in stage.StageObjects) {
                if (IsUsable(stageObject.GameObjectEntityId)) {
                    UsableObjectEntity usable = usables[stageObject.GameObjectEntityId];
                    if (usable.HasCustomizes()) {
                        CustomizeEntity customize = usable.GetCustomize();
                        if (customize != null) {
                            if (!customizesInGifts.Contains(customize.Id)) {
                                customizesInGifts.Add(customize.Id);
                            }
                            // The same customize and usable are recorded once per placement, so a
                            // usable placed twice in one stage appears twice in that stage's
                            // lists.
                            AddCustomizeByStage(stage.Id, customize);
                            AddCustomizeByUsable(usable.Id, customize);
                            AddUsableWithCustomizeByStage(stage.Id, usable);
                        }
                    }
                }
            }
		}
	}

    /// <summary>
    /// The three helpers below create the list for a key on first use, then append.
    /// </summary>
    private static void AddCustomizeByStage(long stageId, CustomizeEntity customize) {
        if (!customizesByStage.ContainsKey(stageId)) {
            customizesByStage.Add(stageId, new List<CustomizeEntity>());
        }
        customizesByStage[stageId].Add(customize);
    }

    private static void AddCustomizeByUsable(long usableId, CustomizeEntity customize) {
        if (!customizesByUsable.ContainsKey(usableId)) {
            customizesByUsable.Add(usableId, new List<CustomizeEntity>());
        }
        customizesByUsable[usableId].Add(customize);
    }

    private static void AddUsableWithCustomizeByStage(long stageId, UsableObjectEntity usable) {
        if (!usablesWithCustomizesByStage.ContainsKey(stageId)) {
            usablesWithCustomizesByStage.Add(stageId, new List<UsableObjectEntity>());
        }
        usablesWithCustomizesByStage[stageId].Add(usable);
    }

    public static List<long> GetCustomizesIdsByStageId(long stageId){
		List<long> result = new List<long>();
		if(customizesByStage.ContainsKey(stageId)){
			// Only the ids are copied into a new list, so callers can't change the stored map.
			customizesByStage[stageId].ForEach(x => result.Add(x.Id));
		}
		return result;
	}

	public static List<long> GetUsablesWithCustomizeIdsByStageId(long stageId) {
		List<long> result = new List<long>();
		if (usablesWithCustomizesByStage.ContainsKey(stageId)) {
			usablesWithCustomizesByStage[stageId].ForEach(x => result.Add(x.Id));
		}
		return result;
	}

	public static List<CustomizeEntity> GetCustomizesByUsable(long usableId){
		// Returns the stored list when present, so changes by the caller persist; otherwise a new
		// empty list.
		return customizesByUsable.ContainsKey(usableId) ? customizesByUsable[usableId] : new List<CustomizeEntity>();
	}

	public static bool IsCustomizeInGift(long customizeId){
		return customizesInGifts.Contains(customizeId);
	}

	public static long GetRandomUsableWithCustomize() {
		List<UsableObjectEntity> usableList = new List<UsableObjectEntity>();
		// Usables are gathered from every stage's list, so a usable placed in several stages has a
		// higher chance. Example: A in two stages and B in one gives A a 2 in 3 chance.
		foreach (List<UsableObjectEntity> stageUsables in usablesWithCustomizesByStage.Values) {
			usableList.AddRange(stageUsables);
		}

		// As with GetRandomUsableWithToy, the int overload excludes the upper bound, and at least
		// one usable with a customize is needed for the indexer not to throw.
		int index = UnityEngine.Random.Range(0, usableList.Count);
		return usableList[index].Id;
	}

    private static void BuildDemoStages() {
		demoStages.Clear();
		stages.Clear();
		toys.Clear();
		toysInCollections.Clear();

		foreach (DemoStageEntity demoStage in GetAllDictionaryObjects<int, DemoStageEntity>()) {
			demoStages.Add(demoStage);
		}

		foreach (StageEntity stage in GetAllDictionaryObjects<long, StageEntity>()) {
			stages.Add(stage);
		}

		// Every toy goes into toys; only toys not hidden in collections also go into
		// toysInCollections.
		foreach(UsableObjectEntity usable in GetAllDictionaryObjects<long, UsableObjectEntity>()){
			if(usable.IsToy){
				toys.Add(usable);
				if(!usable.IsHidingInCollections){
					toysInCollections.Add(usable);
				}
			}
		}
	}

	private static void BuildMusic() {
		musicByGlobalStateDictionary.Clear();
		List<MusicEntity> musics = GetAllDictionaryObjects<long, MusicEntity>();
        foreach (MusicEntity music in musics) {
			if (music.GlobalStates != null) {
				// A music entry is listed under each of its global states, so one track can be
				// picked in several states.
				foreach (GlobalSequence.GlobalStateIds globalState in music.GlobalStates) {
					if (!musicByGlobalStateDictionary.ContainsKey(globalState)) {
						musicByGlobalStateDictionary.Add(globalState, new List<MusicEntity>(new MusicEntity[] { music }));
					} else {
						musicByGlobalStateDictionary[globalState].Add(music);
					}
				}
			}
		}
		// The logged count is the number of distinct global states that have music, not the number
		// of tracks.
		Debug.Log(string.Format("MusicController listened GlobalStateIds count = {0}", musicByGlobalStateDictionary.Count));

	}

	public static List<MusicEntity> GetMusicByGlobalState(GlobalSequence.GlobalStateIds globalState) {
		return musicByGlobalStateDictionary.ContainsKey(globalState) ? musicByGlobalStateDictionary[globalState] : new List<MusicEntity>();
	}

	private static void BuildSounds() {
        soundsByEventDictionary.Clear();
        List<SoundEntity> sounds = GetAllDictionaryObjects<long, SoundEntity>();
        foreach (SoundEntity sound in sounds) {
            try {
                // IsDefined with a string checks for an exact, case-sensitive enum name, so an
                // empty or unknown value is skipped without a log and the catch below is only a
                // fallback.
                if (!string.IsNullOrEmpty(sound.RoutedEvent) && System.Enum.IsDefined(typeof(RoutedEvent), sound.RoutedEvent)) {
                    RoutedEvent routedEvent = (RoutedEvent)System.Enum.Parse(typeof(RoutedEvent), sound.RoutedEvent);
                    // The first sound read for an event wins; later ones for the same event are
                    // logged and left out.
                    if (!soundsByEventDictionary.ContainsKey(routedEvent)) {
                        soundsByEventDictionary.Add(routedEvent, sound);
                    } else {
                        Debug.LogError(string.Format("soundsByEventDictionary contains dublicate of RoutedEvent.{0}. Conflict soundEntity Id = {1}", routedEvent, sound.Id));
                    }
                }
            } catch (System.Exception e) {
                Debug.LogError(string.Format("RoutedEvent enum don't contains value from soundEntity Id = {0}, RoutedEvent = {1}", sound.Id, sound.RoutedEvent) + System.Environment.NewLine + e.ToString());
            }
        }
        Debug.Log(string.Format("SoundController listened RoutedEvent count = {0}", soundsByEventDictionary.Count));
    }

    public static SoundEntity GetSoundEntityByRoutedEvent(RoutedEvent ev) {
        return soundsByEventDictionary.ContainsKey(ev) ? soundsByEventDictionary[ev] : null;
    }

    private static void BuildTooltips() {
        tooltips.Clear();
        List<TooltipEntity> tooltipEntityList = GetAllDictionaryObjects<long, TooltipEntity>();
        foreach (TooltipEntity tooltip in tooltipEntityList) {
            try {
                // There is no IsDefined check here, so a null, empty or unknown name makes
                // Enum.Parse throw and is logged by the catch. A numeric string also parses, even
                // if no member has that value.
                RoutedEvent routedEvent = (RoutedEvent)System.Enum.Parse(typeof(RoutedEvent), tooltip.RoutedEvent);
                if (!tooltips.ContainsKey(routedEvent)) {
                    tooltips.Add(routedEvent, tooltip);
                } else {
                    Debug.LogError(string.Format("tooltipDictionary contains dublicate of RoutedEvent.{0}. Conflict tooltipEntity Id = {1}", routedEvent, tooltip.Id));
                }
            } catch (System.Exception e) {
                Debug.LogError(string.Format("RoutedEvent enum don't contains value from tooltipEntity Id = {0}, RoutedEvent = {1}", tooltip.Id, tooltip.RoutedEvent) + System.Environment.NewLine + e.ToString());
            }
        }
        Debug.Log(string.Format("TooltipController listened RoutedEvent count = {0}", tooltips.Count));
    }

    public static TooltipEntity GetTooltipEntityByRoutedEvent(RoutedEvent ev) {
        return tooltips.ContainsKey(ev) ? tooltips[ev] : null;
    }

    private static void BuildLoadingTooltips() {
		loadingTooltips.Clear();
		List<LoadingTooltipEntity> loadingTooltipList = GetAllDictionaryObjects<int, LoadingTooltipEntity>();
		foreach(LoadingTooltipEntity loadingTooltip in loadingTooltipList) {
			loadingTooltips.Add(loadingTooltip);
		}
	}

    /// <summary>
    /// Draws random indices until one differs from the previous pick. With two tooltips, all ten
    /// draws repeat with a chance of 1 in 1024; with one tooltip every draw repeats, so the loop
    /// runs out and the fallback below returns that same tooltip again.
    /// </summary>
    public static LoadingTooltipEntity GetNextLoadingTooltip() {
		int attempt = 0;
		while(attempt < FIND_LOADING_TOOLTIP_ATTEMPTS) {
			attempt++;
			
			int newLoadingTooltipIndex = UnityEngine.Random.Range(0, loadingTooltips.Count);
			if(newLoadingTooltipIndex != prevLoadingTooltipIdx) {
				prevLoadingTooltipIdx = newLoadingTooltipIndex;
				return loadingTooltips[newLoadingTooltipIndex];
			}
		}

		if(prevLoadingTooltipIdx == -1) {
			return null;
		} else {
			// BuildLoadingTooltips does not reset prevLoadingTooltipIdx, so the stored index is
			// checked against the current count before use.
			return loadingTooltips.Count > prevLoadingTooltipIdx ? loadingTooltips[prevLoadingTooltipIdx] : null;
		}
	}

    private static void BuildUsables() {
		usables.Clear();
		foreach (UsableObjectEntity usable in GetAllDictionaryObjects<long, UsableObjectEntity>()) {
			// Ids are unique keys here; if two entities share an Id, the first one read is kept.
			if (!usables.ContainsKey(usable.Id)) {
				usables.Add(usable.Id, usable);
			}
		}
	}

	/// <summary>
	/// Returns false for every id until BuildUsables has run.
	/// </summary>
	public static bool IsUsable(long id) {
		return usables.ContainsKey(id);
	}

}
