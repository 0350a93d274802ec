/*
 * Keeps each gamer's progress for every stage: whether it is opened and completed, its best score,
 * stars and time, its retry count and its share flags, keyed by the stage id as a string. The
 * constructor that takes a gamer builds one fresh value per stage from GameDictionaries. It then
 * either copies matching saved values from GlobalSettingsController.GamerStagesHolder or opens
 * only the first stage. Queries join this dictionary with static stage data such as chapters, next
 * ids and bonus star thresholds. GetLastOpenedStage walks the next-id chain to find where progress
 * stops, and OpenNextStageIfNeed opens the following stage once that one is completed. Most
 * methods that change progress end by calling GlobalSettingsController.SaveGamerMaps.
 */
using UnityEngine;
using System.Linq;
using static GameEntities;
using System.Collections.Generic;
using System;

/// <summary>
/// API for access with application (between all UI) and database
/// </summary>
public class GamerStages
{
	/// <summary>
	/// Class for storing full/necessary information about the stages at the game for particular gamer
	/// </summary>
	public class GamerStageValue : IEquatable<GamerStageValue>
	{
		/// <summary>
		/// Upper bound for stars stored by UpdateStage; a win reporting 5 stars is stored as 3.
		/// </summary>
		public const int MAX_STARS_COUNT = 3;

		public GamerStageValue() { }

		public GamerStageValue (long stageId)
		{
			this.StageId = stageId;
			IsShownCompletedAnimation = IsTwitterPosted = IsFacebookPosted = IsOpened = IsCompleted = false;
			RetryCount = BestTime = BestStars = BestScore = 0;
		}

		public long StageId {get; private set;}
		public bool IsCompleted {get; private set;}
		public bool IsOpened {get; set;}
		public bool IsFacebookPosted {get; private set;}
		public bool IsTwitterPosted{get; private set;}
		public bool IsShownCompletedAnimation {get; private set;}

		public int BestScore {get; set;}
		public int BestStars {get;	set;}
		public int BestTime {get; set;}
		public int RetryCount {get; set;}

		public void Reset ()
		{
			IsShownCompletedAnimation = IsTwitterPosted = IsFacebookPosted = IsOpened = IsCompleted = false;
			RetryCount = BestTime = BestStars = BestScore = 0;
		}

		public void SetOpened ()
		{
			this.IsOpened = true;
		}

		public void SetCompleted ()
		{
			this.IsCompleted = true;
		}

		public void SetShown ()
		{
			this.IsShownCompletedAnimation = true;
		}

		/// <summary>
		/// Copies every field from a value with the same StageId. Null or mismatched input is
		/// ignored without error, so LoadStatus can merge saved progress without checking ids
		/// itself.
		/// </summary>
		public void Update (GamerStageValue other)
		{
			if (other != null && StageId == other.StageId) {
				IsCompleted = other.IsCompleted;
				IsOpened = other.IsOpened;
				BestScore = other.BestScore;
				BestStars = other.BestStars;
				BestTime = other.BestTime;
				RetryCount = other.RetryCount;
				IsFacebookPosted = other.IsFacebookPosted;
				IsTwitterPosted = other.IsTwitterPosted;
				IsShownCompletedAnimation = other.IsShownCompletedAnimation;
			}
		}

		/// <summary>
		/// Equality looks only at StageId, so two values for the same stage are equal even when
		/// their progress differs.
		/// </summary>
		public bool Equals (GamerStageValue other) {
			if (other == null) {
				return false;
			}
			return object.Equals(StageId, other.StageId);
		}

		public StageEntity GetStage () {
			return GameDictionaries.GetStageById (StageId);
		}

		/// <summary>
		/// A missing stage is never available and a normal stage always is. A bonus stage is
		/// available only when the current gamer's total stars, counted outside tutorial stages,
		/// reach StarsCountToOpen; 9 stars against a threshold of 10 gives false.
		/// </summary>
		public bool IsAvailable {
			get { 
				StageEntity stage = GetStage ();
				if (stage != null) {
					if (stage.IsBonus) {
						int starsCount = GamerController.gamer.GamerStages.GetTotalStarsCount ();
						return starsCount >= stage.StarsCountToOpen;
					} else {
						return true;
					}
				} else {
					return false;
				}
			}
		}

		public string GetStageId () {
			return StageId.ToString ();
		}

		public void SetFacebookPosted () {
			this.IsFacebookPosted = true;
		}

		public void SetTwitterPosted () {
			this.IsTwitterPosted = true;
		}

		public bool CanFacebookPost {
			get { return !IsFacebookPosted; }
		}

		public bool CanTwitterPost {
			get { return !IsTwitterPosted; }
		}

		/// <summary>
		/// Comparison that puts later stages first: descending by chapter number, then by stage
		/// number. For x in chapter 2 and y in chapter 1 it returns 1 - 2 = -1, so x sorts first.
		/// If either stage is unknown the pair counts as equal.
		/// </summary>
		public static int Sort(GamerStageValue x, GamerStageValue y)
		{
			StageEntity sX = x.GetStage();
			StageEntity sY = y.GetStage();

			if (sX != null && sY != null) {
				int chNumber = sY.Chapter.Number - sX.Chapter.Number;
				if (chNumber != 0)
					return chNumber;

				int stNumber = y.GetStage().Number - x.GetStage().Number;
				if (stNumber != 0)
					return stNumber;
			}
			return 0;
		}
	}

	//Dictionary with stages for particular gamer
	[SerializeField]
	public readonly Dictionary<string, GamerStageValue> stageHolders = new Dictionary<string,GamerStageValue> ();

    // Constructor for deserialize
    public GamerStages ()
	{
		// Used when deserializing; the dictionary stays empty here until it is filled from saved
		// data.
		Debug.Log ("Deserealizing stages for gamer");
	}

	// Default constructore for crating stages on first game session
	public GamerStages (Gamer gamer)
	{
		// Keys come from GetId(), and lookups elsewhere use StageId.ToString(), so both must
		// produce the same string. A duplicate id makes Dictionary.Add throw.
		List<StageEntity> stages = GameDictionaries.GetAllDictionaryObjects<long, StageEntity>();

		foreach (StageEntity stage in stages) {
			stageHolders.Add(stage.GetId(), new GamerStageValue(stage.Id) );
		}
		Debug.Log(String.Format("Loading {0} stages for gamer", stageHolders.Count));

		//Init Gamer stages status (all false)
		if (GlobalSettingsController.GamerStagesHolder != null) {
			LoadStatus (GlobalSettingsController.GamerStagesHolder);
		} else {
			InitStatus();
		}

	}

	/// <summary>
	/// Runs once settings are loaded, so a completed last-opened stage unlocks the stage after it.
	/// </summary>
	public void OnSettingsLoaded () {
		OpenNextStageIfNeed ();
	}

	/// <summary>
	/// Opens only the first stage and closes nothing. Reset clears every value before calling this.
	/// </summary>
	private void InitStatus(){
		StageEntity firstStage = GameDictionaries.GetFirstStage();
		if (firstStage != null)
		{
			if (stageHolders.ContainsKey(firstStage.GetId())) {
				stageHolders[firstStage.GetId()].SetOpened();
			}
		}
	}

	/// <summary>
	/// Saved stages that no longer exist are dropped, and new stages missing from the save keep
	/// their fresh closed state. When a save is merged, the first stage is opened only if the save
	/// says so.
	/// </summary>
	private void LoadStatus(GamerStages loadedStagesHolder){
		if (loadedStagesHolder != null && stageHolders != null){
			foreach(GamerStageValue stageValue in loadedStagesHolder.stageHolders.Values){
				if (stageHolders.ContainsKey(stageValue.GetStageId())) {
					stageHolders[stageValue.GetStageId()].Update(stageValue);
				}
			}
			Debug.Log("Loading saves from PlayerPrefs");
		} else{
			//Load only first stage
			InitStatus();
		}
	}

	public bool IsStageCompleted (long stageId) {
		if (stageHolders.ContainsKey (stageId.ToString())) {
			return stageHolders[stageId.ToString()].IsCompleted;
		} else {
			return false;
		}
	}

	/// <summary>
	/// A chapter counts as completed only when it has at least one stage and every one of them is
	/// completed. With 3 stages and 2 completed, 2 != 3 gives false; a stage with no holder counts
	/// as not completed.
	/// </summary>
	public bool IsChapterCompleted (int chapterNumber) {
		ChapterEntity chapter = GameDictionaries.GetChapterByNumber (chapterNumber);
		if (chapter == null) {
			return false;
		}

		List<StageEntity> stages = GameDictionaries.GetStagesByChapterId (chapter.Id);

		int stagesCompletedCount = 0;
		if (stages.Count > 0)
		{
			for (int i = 0; i < stages.Count; i ++) {
				StageEntity stage = stages[i];
				if (stageHolders.ContainsKey(stage.GetId()) && stageHolders[stage.GetId()].IsCompleted) {
					stagesCompletedCount ++;
				}
			}
			return stages.Count == stagesCompletedCount;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Tutorial stages are included here, and an empty dictionary gives 0 == 0, which is true.
	/// </summary>
	public bool AllStagesCompleted{
		get{
			int total = stageHolders.Count;
			int current = stageHolders.Values.ToList().FindAll(x => x.IsCompleted == true).Count;
			return current == total;
		}
	}

	/// <summary>
	/// Check through in memory Gamer Stage dictionary
	/// </summary>
	/// <returns><c>true</c>, if stage open state was checked, <c>false</c> otherwise.</returns>
	/// <param name="stageId">Stage identifier.</param>
	public bool CheckAvailable (long stageId)
	{

		// Checks only the opened flag; the bonus star threshold in IsAvailable is not applied
		// here.
		if (stageHolders.Count == 0)
			return false;

		if (stageHolders.ContainsKey(stageId.ToString()))
			return stageHolders[stageId.ToString()].IsOpened;

		return false;
	}

	/// <summary>
	/// Gets the total best score.
	/// </summary>
	/// <returns>The total best score.</returns>
	public int GetTotalBestScore () {		
		// Tutorial stages count toward this total, unlike the star totals below.
		return stageHolders.Values.Sum(x => x.BestScore);
	}

	/// <summary>
	/// Counterpart of GetTotalStageCount below: a chapter with 10 stages and 4 completed gives 4
	/// here and 10 there.
	/// </summary>
	public int GetTotalStageCompletedCount(int chapterId){
		int completedCount = 0;
		foreach (GamerStageValue gsv in stageHolders.Values) {
			if (gsv != null && gsv.IsCompleted) {
				StageEntity stage = GameDictionaries.GetStageById(gsv.StageId);
				if (stage.ChapterId == chapterId) {
					completedCount ++;
				}
			}
		}	
		return completedCount;	
	}

	public int GetTotalStageCount(int chapterId){
		return GameDictionaries.GetAllDictionaryObjects<long, StageEntity>().Count(x=>x.ChapterId == chapterId);
	}

	/// <summary>
	/// Counts completed non-tutorial stages whose best stars reach the given value; passing 3
	/// counts perfect stages.
	/// </summary>
	public int GetTotalStageWithStarsCount (int stars) {
		int starsCount = 0;
		foreach (GamerStageValue gsv in stageHolders.Values) {
			if (gsv != null && !TutorialController.IsTutorialStage(gsv.StageId) && gsv.IsCompleted && gsv.BestStars >= stars) {
				starsCount ++;
			}
		}	
		return starsCount;	
	}

	/// <summary>
	/// Feeds IsAvailable and OpenBonusMapIfNeed, so raising BestStars can make bonus stages
	/// available.
	/// </summary>
	public int GetTotalStarsCount () {
		int starsCount = 0;
		foreach (GamerStageValue gsv in stageHolders.Values) {
			if (gsv != null && !TutorialController.IsTutorialStage(gsv.StageId)) {
				starsCount += gsv.BestStars;
			}
		}		
		return starsCount;	
	}

	/// <summary>
	/// Gets the current stage.
	/// </summary>
	/// <returns>The current stage.</returns>
	public StageEntity GetCurrentStage () {

		// Sorting latest-first and taking the first item returns the furthest completed stage by
		// chapter and stage number, or null when none is completed.
		List<GamerStageValue> models = stageHolders.Values.ToList().FindAll(x => x.IsCompleted == true);

		models.Sort(GamerStageValue.Sort);

		return models.Count >0 ? models.First().GetStage () : null;
	}

	public bool IsLastStage (long stageId) {
		
		StageEntity lastStage = GameDictionaries.GetLastStage ();
		if (lastStage == null) {
			return false;
		}

		return lastStage.Id == stageId;
	}

	/// <summary>
	/// Gets the last stage.
	/// Accessed through in RAM saved gamer stages
	/// </summary>
	/// <returns>The last stage.</returns>
	public StageEntity GetLastOpenedStage () {
		// Only stages that are both opened and available can be on the path. From the first stage
		// the loop moves to NextId while that next stage is also opened, and it stops at the last
		// step it can take. With stages 1→2→3 and only 1 and 2 opened, it goes 1 → 2 and returns
		// 2. If the first stage is not opened, the first stage itself is returned.
		List<GamerStageValue> models = stageHolders.Values.ToList().FindAll(x => x.IsOpened == true && x.IsAvailable == true);

		Dictionary<long, StageEntity> opened = new Dictionary<long, StageEntity>();
		List<long> searched = new List<long>(); // нужна, чтобы избежать ошибки открытия уровня из двух разных
		models.ForEach(x => opened.Add(x.StageId, x.GetStage()));

		StageEntity last = null;	//переменная для кеширования последнего в последолвательности уровня

		//берем первый заъюзабл уровень
		StageEntity iter = GameDictionaries.GetFirstStage();
		bool finished = false;
		while (!finished) {
			if (opened.ContainsKey(iter.Id)) {
				if (!searched.Contains(iter.Id)){
					StageEntity current = opened[iter.Id];
					if (opened.ContainsKey(current.NextId)) {
						iter = GameDictionaries.GetStageById(current.NextId);
						if (iter != null) {
							last = current;	//кешируем 
							searched.Add(current.Id);	//добавляем в уже проверенные
						} else {
							finished = true;
						}
					} else{
						//если следующий уровень не открылся — возвращаем текущий
						finished = true;
					}
				}else{
					// Reaching a stage already visited means the chain loops back, so the walk
					// stops and returns the stage cached before the repeat.
					UnityEngine.Debug.LogError(string.Format("Stage id = {0} can opened via two or maybe many stages", last != null ? last.Id : -1L));
					finished = true;
					iter = last;
				}
			} else {
				//если следующий уровень не открылся — возвращаем текущий
				finished = true;
			}
		}
		return iter;
	}

	/// <summary>
	/// Unknown ids log an error and return null; callers here check for null before using the
	/// result.
	/// </summary>
	public GamerStageValue GetStageById (long stageId) {
        if (stageHolders != null && stageHolders.ContainsKey(stageId.ToString()))
        {
            return stageHolders[stageId.ToString()];
        }
        Debug.LogError(string.Format("Can't find GamerStageValue for stageId = {0}", stageId));
        return null;
	}


	/// <summary>
	/// Opens the next stage map.
	/// </summary>
	public void OpenNextStageIfNeed () {
		// Progress moves one stage at a time: the next stage opens only once the last-opened stage
		// is completed.
		StageEntity openedStage = GetLastOpenedStage ();
		if (openedStage != null && stageHolders.ContainsKey(openedStage.GetId()) && stageHolders[openedStage.GetId()].IsCompleted) {
			// The next stage is looked up by parent id rather than through NextId.
			StageEntity next = GameDictionaries.GetNextStageByParentId(openedStage.Id);
            if (next != null)
            {
                OpenNormalMapIfNeed(next);
            }
		}
	}

	/// <summary>
	/// The save runs even when the stage has no holder and nothing was opened.
	/// </summary>
	private void OpenNormalMapIfNeed (StageEntity stage) {
		if (stage == null) {
			UnityEngine.Debug.LogError ("stage == null!");
			return;
		}

		if (stageHolders.ContainsKey (stage.GetId())) {
			stageHolders[stage.GetId()].SetOpened();
		}

		GlobalSettingsController.SaveGamerMaps ();
	}

	//открывается карта, только если курица пройдена
	public void OpenBonusMapsIfNeed () {
		// Each bonus stage goes through OpenBonusMapIfNeed, which saves each time, so N bonus
		// stages lead to N saves.
		GameDictionaries.GetAllBonusStages ().ForEach(x => OpenBonusMapIfNeed(x));
	}

	[Obsolete]
	public void OpenBonusMapIfNeed (StageEntity bonusStage) {
		if (bonusStage == null) {
			UnityEngine.Debug.LogError ("bonusStage == null!");
			return;
		}
		int starsCount = GetTotalStarsCount();
		StageEntity parentStage = GameDictionaries.GetParentStageById (bonusStage.Id);

		if (parentStage == null) {
			UnityEngine.Debug.LogError ("parentStage == null!");
			return;
		}

		if (bonusStage.StarsCountToOpen <= starsCount) {
			if (stageHolders.ContainsKey(parentStage.GetId()) && stageHolders.ContainsKey(bonusStage.GetId())) {
				if (stageHolders[parentStage.GetId()].IsCompleted) {
					stageHolders[bonusStage.GetId()].SetOpened();
				}
			} else {
				UnityEngine.Debug.LogError (string.Format("Can't open bonus stage id = {0}, because stageHolders don't contains this stage", bonusStage.Id));
			}
		}

		GlobalSettingsController.SaveGamerMaps ();
	}


	/// <summary>
	/// Updates the best score only.
	/// </summary>
	/// <param name="stageId">Stage identifier.</param>
	/// <param name="currentScore">Current score.</param>
	public void UpdateBestScoreOnly (long stageId, int currentScore)
	{
		// Only raises the best score; completion, stars and the retry count stay unchanged.
		GamerStageValue stageValue = GetStageById (stageId);

		if (stageValue != null && stageValue.BestScore < currentScore) {
			stageValue.BestScore = currentScore;
		}

		GlobalSettingsController.SaveGamerMaps ();
	}


	/// <summary>
	/// Updates the stage.
	/// </summary>
	/// <param name="result">Result.</param>
	public void UpdateStage (StageResult result)
	{
        if (result == null)
        {
            UnityEngine.Debug.LogError("GamerStages.UpdateStage result is null!");
            return;
        }
		GamerStageValue stageValue = GetStageById (result.StageId);

		if (stageValue != null) {

			// A loss is logged under different event names depending on whether the stage was
			// already completed; its score can still raise the best score below.
			if (result.Type == StageResult.StageResultType.LOSE) {
				if (!stageValue.IsCompleted) {
					string statisticStats = GetResultStatistic(result, stageValue);

					AnalyticController.logEvent(Constants.AnalyticCategory.STAGE, "Stage failed", statisticStats);

				} else {
					string statisticStats = GetResultStatistic(result, stageValue);

					AnalyticController.logEvent(Constants.AnalyticCategory.STAGE, "Stage failed & repeated", statisticStats);
				}
			}	

			// update best score
			if (stageValue.BestScore < result.Score) {
				stageValue.BestScore = result.Score;
			}

			if (result.Type == StageResult.StageResultType.WIN) {

				// Stars are clamped to 0..3 and only ever raised: 5 becomes 3, and -1 becomes 0.
				if (stageValue.BestStars < Math.Max(0, Math.Min(result.Stars, GamerStageValue.MAX_STARS_COUNT)))
				{
					stageValue.BestStars = Math.Max(0, Math.Min(result.Stars, GamerStageValue.MAX_STARS_COUNT));
				}


				// A fresh value starts with BestTime 0, so a stored value of 0 or less is treated
				// as unset and the first win records its time.
				if (stageValue.BestTime > result.Time || stageValue.BestTime <= 0) {
					stageValue.BestTime = result.Time;
				}

				// Checked before SetCompleted so that the first win is logged as "Stage completed"
				// and later wins as repeats.
				if (!stageValue.IsCompleted) {
					string statisticStats = GetResultStatistic(result, stageValue);

					AnalyticController.logEvent(Constants.AnalyticCategory.STAGE, "Stage completed", statisticStats);

				} else {
					string statisticStats = GetResultStatistic(result, stageValue);

					AnalyticController.logEvent(Constants.AnalyticCategory.STAGE, "Stage completed & repeated", statisticStats);
				}

				stageValue.SetCompleted();

			}

			// Counts every result, win or loss. It runs after the statistics string is built, so
			// the logged retry count leaves out the current attempt.
			stageValue.RetryCount ++;
		}

		// Achievements, statistics and the save still run when the stage id is unknown and stageValue is
		// null.
		AchievementController.Check (EAchievementType.COMPLETED_CHAPTER);
		AchievementController.Check (EAchievementType.COMPLETED_ALL_STAGES_STARS);
		AnalyticController.logEvent (Constants.AnalyticCategory.STAGE, "Stage statistic", GamerController.gamer.GamerStatistic.GetStageStatistic (result.StageId));

		GlobalSettingsController.SaveGamerMaps ();
	}

	/// <summary>
	/// RetryCount is read from the stored value, so it reflects attempts before the current one.
	/// </summary>
	private string GetResultStatistic (StageResult result, GamerStageValue stageValue) {
		return string.Format("Id = {0}, Score = {1}, Time in seconds = {2}, Stars = {3}, Retry count = {4}", result.StageId, result.Score, result.Time, result.Stars, stageValue.RetryCount);
	}

	/// <summary>
	/// Clears all progress, then opens the first stage again so the gamer can still start playing.
	/// </summary>
	public void Reset () {
		stageHolders.Values.ToList().ForEach(x => x.Reset());
		InitStatus ();

		GlobalSettingsController.SaveGamerMaps ();
	}

	/// <summary>
	/// Marks every stage opened and completed but leaves stars and scores unchanged.
	/// </summary>
	public void OpenAllMaps () {
		stageHolders.Values.ToList().ForEach(x => {x.SetOpened(); x.SetCompleted();});
		GlobalSettingsController.SaveGamerMaps ();
	}

	/// <summary>
	/// Sets BestStars directly with no clamp to 0..3, and it can lower an existing value.
	/// </summary>
	public void OpenStage (long stageId, int stars) {
		GamerStageValue gsv = GetStageById(stageId);
		if (gsv == null) return;

		gsv.SetOpened();
		gsv.SetCompleted();
		gsv.BestStars = stars;

		GlobalSettingsController.SaveGamerMaps ();
	}

	/// <summary>
	/// Changes stages whose ChapterId equals the chapter argument and whose number lies in the
	/// inclusive range; from 2 to 4 touches stages 2, 3 and 4. Closing a stage resets all its
	/// progress, not only the opened flag.
	/// </summary>
	public void ChangeMaps (int chapter, int from, int to, bool open, int stars) {
		stageHolders.Values.ToList().ForEach(gsv => {
			
			StageEntity stage = gsv.GetStage();
			if (stage != null && stage.ChapterId == chapter && stage.Number >= from  && stage.Number <= to) {
				if (open) {
					gsv.SetOpened();
					gsv.SetCompleted();
					gsv.BestStars = stars;
				} else {
					gsv.Reset();
				}
			}
		
		});
		GlobalSettingsController.SaveGamerMaps ();
	}


	/// <summary>
	/// A null entity counts as 0 toys.
	/// </summary>
	public int GetTotalToysCount (UsableObjectEntity usableEntity){
		if (usableEntity == null){
			return 0;
		}
		return GetTotalToysCount (usableEntity.Id);
	}

	/// <summary>
	/// Counts completed stages among those GameDictionaries lists for this toy id.
	/// </summary>
	public int GetTotalToysCount (long usableId) {
		int toyCount = 0;
		List<StageEntity> stages = GameDictionaries.GetStagesByToy (usableId);
		foreach (StageEntity stage in stages) {
			if (IsStageCompleted(stage.Id) == true){
				toyCount++;
			}
		}
		return toyCount;
	}
}
