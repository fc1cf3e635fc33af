/// <summary>
/// Declares a panel type that adds nothing to what Panel provides.
/// </summary>
public class TestPopPanel2 : Panel
{

}
