using TerrainSystem;
using UnityEngine;

/// <summary>
/// What the player places on the terrain from the hand: a building or a tile group.
/// </summary>
public interface IBuildable
{
    void Despawn();
    void UpdatePosition(TerrainObject terrain, Vector2Int? coord);
    void Rotate(int rotation);
    bool TryPlace(TerrainObject terrain, Vector2Int? coord);
    bool CanViewPlace(TerrainObject terrain, Vector2Int? coord);
}

/// <summary>
/// The setting of something the player can place (building or tile group).
/// </summary>
public interface IBuildableSetting
{
}
