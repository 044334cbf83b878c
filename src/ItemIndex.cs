/// <summary>
/// Item ids (equipment_id of db_equipment). MELEE_SOUL is the first and BONUS_POINT_X2 the last;
/// the ids between them have no gaps, so a loop from one to the other covers every item.
/// </summary>
public enum ItemIndex
{
    MELEE_SOUL = 1,
    BONUS_POINT_X2 = 6
}
