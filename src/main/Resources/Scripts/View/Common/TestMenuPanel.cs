/// <summary>
/// Declares a panel type that adds nothing to what Panel provides.
/// </summary>
public class TestMenuPanel : Panel
{

}
