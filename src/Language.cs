/// <summary>
/// Enum of languages; english is its only value.
/// </summary>
public enum Language {
	english
}
