/// <summary>
/// Two callback signatures: one receives a PlayerNet, the other tests a spawn position against a
/// radius.
/// </summary>
public delegate void PlayerNetDelegate(PlayerNet net);

public delegate bool SpawnPositionOkay(UnityEngine.Vector2 spawnPosition, float enemyRadius);
