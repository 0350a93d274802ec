using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using static GameEntities;

/// <summary>
/// Класс, который держит условия для прохождения уровня между загрузкой уровней.
/// Отсельная модель
/// </summary>
public class StageGoals{
    
    /// <summary>
    /// Used as a star threshold that no realistic yummy count reaches.
    /// </summary>
    public const int UNSETTED_TARGET_COUNT = 99999;


    /// <summary>
    /// Конструктор
    /// </summary>
    public StageGoals(long stageId, StageGoalsEntity entity){
        StageId = stageId;
        if (entity != null) {
            Id = entity.Id;
            YummiesByStars = GetPreparedStars(entity);
            Toys = entity.Toys;
            AttemptsCount = entity.AttemptsCount;

            Debug.Log(string.Format("INFO! StageGoals are created. " +
                "Star1 = {0}, Star2 = {1}, Star3 = {2}", 
                    GetYummiesForStar(1), 
                    GetYummiesForStar(2), 
                    GetYummiesForStar(3)));
        }
        else {
            YummiesByStars = new Dictionary<int, int>();
            Toys = new long[0];
            Debug.LogError("ERROR! You want create new StageGoals without StageGoalsEntity!!!");
        }
    }

    #region Properties

    /// <summary>
    /// Id целей
    /// </summary>
    public long Id{get; private set;}

    /// <summary>
    /// Id уровня
    /// </summary>
    public long StageId{get; private set;}

    /// <summary>
    /// Вкусняшки для получения звезд <Колво звезд, колво вкусняшек>
    /// </summary>
    public Dictionary<int, int> YummiesByStars{get; private set;}

    /// <summary>
    /// Игрушки для прохождения уровня
    /// </summary>
    public long[] Toys{get; private set;}

    /// <summary>
    /// Количество попыток прохождения
    /// </summary>
    public int AttemptsCount{get;private set;}

    #endregion

    /// <summary>
    /// Возвращает список вкусняшек необходимых для получения звезд.
    /// Чтобы не было ошибок если с сервера в StageGoalsEntity пришли данные, ключ/кол-во вкусняшек отличающиеся от [1,2,3] метод исправит Dictionary 
    /// под формат. Если ключа для звезды не будет, то Значением будет - UNSETTED_TARGET_COUNT для установки=99999
    /// </summary>
    private Dictionary<int, int> GetPreparedStars(StageGoalsEntity entity){
        Dictionary<int, int> yummiesByStars = new Dictionary<int, int>();
        // Thresholds are sorted ascending before assignment, so star 1 always gets the smallest,
        // whatever order the data arrives in.
        List<int> targetYummies = entity.YummiesByStar.ToList();
        targetYummies.Sort();
        int count = targetYummies.Count;
        // Always fills exactly keys 1..3; values beyond the third are ignored and missing ones get
        // UNSETTED_TARGET_COUNT.
        for (int star = 0; star < 3; star++){
            if (star < count){
                yummiesByStars.Add(star + 1, targetYummies[star]);
            }
            else{
                yummiesByStars.Add(star + 1, UNSETTED_TARGET_COUNT);
                Debug.LogError(string.Format("ATTENTION! Please check StageGoalsEntity id = {0}. Have unsetted target count for {1} star!!!", entity.Id, star));
            }   
        }
        
        return yummiesByStars;
    }

    /// <summary>
    /// Возвращает количество звезд за количество вкусняшек пройденных
    /// </summary>
    public int GetStarsForYummies(int yummies){
        int starsResult = 0;
        
        // Counts every threshold reached rather than stopping at the first miss; since the values
        // are sorted, the result is the same.
        foreach(KeyValuePair<int,int> target in YummiesByStars){
            if (yummies >= target.Value){
                starsResult++;
            }
        }

        Debug.Log(string.Format("GetStarsForYummies yummies = {0}, result = {1}", yummies, starsResult));

        return starsResult;
    }

    /// <summary>
    /// Возвращает количество вкусняшек для получения определенной звезды
    /// </summary>
    public int GetYummiesForStar(int star){
        if (YummiesByStars != null && YummiesByStars.ContainsKey(star)){
            return YummiesByStars[star];
        }

        return UNSETTED_TARGET_COUNT;
    }

    /// <summary>
    /// Возвращает количество вкусняшек для получения минимальной звезды
    /// </summary>
    public int GetYummiesForComplete(){
        return GetYummiesForStar(1);
    }

    /// <summary>
    /// Возвращает количество вкусняшек для получения 3-х звезд = общее колво вкусняшек на уровне
    /// </summary>
    public int GetYummiesTotal(){
        return GetYummiesForStar(3);
    }
}
