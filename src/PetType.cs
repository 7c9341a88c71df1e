/// <summary>
/// Tells flying pets, at 0, apart from running pets, at 1.
/// </summary>
public enum PetType
{
	FlyingPet,
	RunningPet
}
