using UnityEngine;

/// <summary>
/// Перечисление событий в игре
/// </summary>
public enum RoutedEvent
{
    MapLoadedAfterMenu,             //загрузка карты с меню
    MapLoadedAfterStage,            //загрузка карты со стадии

    MenuLoadedAfterStage,           //загрузка меню со стадии
    TitersLoadedAfterStage,         //загрузка титров со стадии
   
    StageStarted,                  //начало стадии
    StageRetried,                  //рестарт стадии
    StageCompleted,                //успешое прохождение стадии
    StageFailed,                   //неуспешное прохождение стадии
    StageJump,                     //совершен прыжок
    StageGamerCollision,           //столкновение блоба с препятствием
    
    StageYummiesLeft,              //остались йами
    StageYummyCollected,           //собран случайный йами
                                   
    StageToysLeft,                 //осталось собрать игрушек
    StageToysCollected,            //собран цель игрушка
    StageBasketCollected,          //собрана цель корзина с игрушками
    StageBonusBasketCollected,     //собрана бонусная корзина с игрушками 


    StageStarsCollectedOne,        //колличество собранных звезд
    StageStarsCollectedTwo,       
    StageStarsCollectedThree,     
                                  
    StageComboScoreCollected,      //собран комбо йами
                                  
    StageCustomizeCollected,       //собран элемент кастомизации
    StageAchievementCollected,     //собраны достижения
};

/// <summary>
/// Колбэк делегат для обработки событий
/// </summary>
/// <param name="ev">Событие</param>
/// <param name="paramValues">Параметры события</param>
public delegate void MWOEventDelegate(RoutedEvent ev, object[] paramValues);

/// <summary>
/// Данные об отправленном событие, которые хранятся для отправки событий
/// будущим подписчикам событий
/// </summary>
public struct SavedEvent
{
    public RoutedEvent ev;
    public object[] paramValues;
};
