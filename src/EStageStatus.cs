/// <summary>
/// Статус стадии
/// </summary>
public enum EStageStatus
{
    INACTIVE = 0,       //стадия неактивна
    ACTIVE,             //стадия активна
    RESULTS			    //экран результатов стадии
}
