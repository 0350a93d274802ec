using System;
using System.Collections.Generic;

using static GameEntities;

public class StageResult  {

    public enum StageResultType {
        WIN,
        LOSE
    }   

    public enum StageResultFail {
        NONE,
        TOYS_NOT_COLLECTED,          // уровень не пройден, в сумке нет кукол
        YUMMIES_NOT_COLLECTED,       // уровень не пройден, недостаточно вкусняшек в сумке
        CUSTOMIZES_NOT_COLLECTED,    // уровень пройден, но кастомайзинг не посдал в сумку
    }

    public StageResult(StageResultType type, StageResultFail failReason, long stageId, int score, int attemptsLeft, int yummiesCount, List<long> toys, int time, List<long> gifts) {
        Type = type;
        FailReason = failReason;
        StageId = stageId;
        AttemptsLeft = attemptsLeft;
        Score = score;
        YummiesCount = yummiesCount;
        Toys = toys;
        Time = time;
        Gifts = gifts;

        // Order matters: the bonus step adds a star bonus, so stars must be computed first, and
        // customizes must be collected before they are opened.
        CalculateStars();
        CalculateBonus();
        CalculateCustomizes();
		ProcessCustomizes();
    }
        
    #region Properties

    /// <summary>
    /// Id пройденного уровня
    /// </summary>
    public long StageId{get; private set;}

    /// <summary>
    /// Количество оставшихся попыток
    /// </summary>
    public int AttemptsLeft{get;private set;}

    /// <summary>
    /// Количество собранных вкусняшек
    /// </summary>
    public int YummiesCount{get;private set;}

    /// <summary>
    /// Список собранных игрушек (Id)
    /// </summary>
    public List<long> Toys { get; private set; }


    /// <summary>
    /// Количество набранных очков
    /// </summary>
    public int Score{get;private set;}

    /// <summary>
    /// Бонус за кол-во оставщихся попыток
    /// </summary>
	public int ScoreAttemptsLeft{get;private set;}

    /// <summary>
    /// Бонус по кол-ву набранных звезд
    /// </summary>
	public int ScoreStarsCollected{get;private set;}

    /// <summary>
    /// Игровое время
    /// </summary>
	public int Time{get;private set;}

    /// <summary>
    /// Результат игры (Выйгрышь / Проигрышь)
    /// </summary>
    public StageResultType Type{get;private set;}

	/// <summary>
	/// В случае проигрышам результат первопричины
	/// </summary>
	public StageResultFail FailReason { get; private set; }

    /// <summary>
    /// Кол-во собранных звезд за уровень
    /// </summary>
    public int Stars{get;private set;}

    /// <summary>
    /// Уникальные предметы для открытия
    /// </summary>
    public List<long> Gifts { get; private set; }

    /// <summary>
    /// Уникальные предметы для открытия
    /// </summary>
    public List<long> Customizes { get; private set; }

    #endregion

    private void CalculateCustomizes() {
        Customizes = new List<long>();
        foreach (var giftId in Gifts) {
            UsableObjectEntity usableEntity = GameDictionaries.GetUsableObjectById(giftId);
            if (usableEntity == null) {
                // A gift id with no usable entity is skipped; the gifts after it are still checked.
                continue;
            }

            if (usableEntity.HasCustomizes()) {
                Customizes.Add(usableEntity.CustomizeId);
            }
        }
    }

	private void ProcessCustomizes() {
		GamerController.gamer.GamerCustomize.OpenCustomizeById(Customizes.ToArray(), true, string.Format("stage id={0} ended", StageId));
    }
    private void CalculateStars(){
        StageEntity stageEntity = GameDictionaries.GetStageById(StageId);
        StageGoals stageGoals = (stageEntity != null) ? stageEntity.GetGoals() : null;
        Stars = (stageGoals != null) ? stageGoals.GetStarsForYummies(YummiesCount) : 0;
    }

    private void CalculateBonus(){
        // The first unit earns the full value and each further one adds 25%: with value 100 and 3
        // stars it is 100 + (int)(100*0.25*2) = 150. A count of 0 gives 0.
        ScoreStarsCollected = ApplyModifierByCount(GameDictionaries.GlobalSettings.StageBonusScoreForCollectedStar, 0.25f, Stars);
        // The -1 count used for a stage without goals is clamped to 0, so it earns no bonus.
        AttemptsLeft = Math.Max(0, AttemptsLeft);
        ScoreAttemptsLeft = ApplyModifierByCount(GameDictionaries.GlobalSettings.StageBonusScoreForUnusedAttempt, 0.25f, AttemptsLeft);
        Score += ScoreStarsCollected;
        Score += ScoreAttemptsLeft;
    }

    private int ApplyModifierByCount(int value, float modifierByCount, int count){
        return count > 0 ? value + (int) (value*modifierByCount*(count - 1)) : 0;
    }

    public bool HasCustomizes{
        get { return Customizes.Count > 0; }
    }
}
