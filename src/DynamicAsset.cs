/// <summary>
/// An asset a page loads on demand, set in the inspector.
/// </summary>
[System.Serializable]
public class DynamicAsset
{
}
