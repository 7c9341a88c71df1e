/// <summary>
/// Adds no members; it behaves exactly like tk2dUITextInput.
/// </summary>
public class SWTextInput : tk2dUITextInput {
    
}
