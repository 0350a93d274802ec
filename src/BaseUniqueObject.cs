/*
 * Binds the shared game-object base to UniqueObjectEntity for unique objects to derive from.
 */
using static GameEntities;

public class BaseUniqueObject : BaseGameObject<UniqueObjectEntity> {
}
