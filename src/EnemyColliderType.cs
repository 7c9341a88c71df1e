/// <summary>
/// Names two enemy collider kinds, KillCollider at 0 and JumpCollider at 1.
/// </summary>
public enum EnemyColliderType
{
	KillCollider,
	JumpCollider
}
