/// <summary>
/// Names three card kinds: mount, character and pet.
/// </summary>
public enum CardType
{
	Mount,
	Character,
	Pet
}
