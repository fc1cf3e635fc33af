/// <summary>
/// 预加载资源管理
/// </summary>
public class PreloadManager : Singleton<PreloadManager>
{
    private int m_Progress = 0;
    /// <summary>
    /// Starts at 1 so Progress never divides by zero before Start runs; Start replaces it with the
    /// configured entry count.
    /// </summary>
    private int m_Total = 1;

    public void Start()
    {
        m_Progress = 0;
        // Every config entry is counted, so Progress reaches 1 only after one completion call per
        // entry.
        m_Total = Common.PreloadConfigLO.Dictionary.Count;
        var itor = Common.PreloadConfigLO.Dictionary.GetEnumerator();
        while (itor.MoveNext())
        {
            switch (itor.Current.Value.Type)
            {
                case ResourceType.Prefab:
                    // The folder text is parsed into the sub-folder enum. Enum.Parse throws when
                    // the text matches no member, and that ends the loop, so the remaining entries
                    // are never requested.
                    GameResMgr.Instance.GetPrefabAsync(itor.Current.Value.Name,
                        (PrefabSubFolderName) System.Enum.Parse(typeof(PrefabSubFolderName),
                            itor.Current.Value.Folder),
                        CompleteHandler);
                    break;
                case ResourceType.Texture:
                    GameResMgr.Instance.GetTextureAsync(itor.Current.Value.Name,
                        (TextureSubFolderName) System.Enum.Parse(typeof(TextureSubFolderName),
                            itor.Current.Value.Folder),
                        CompleteHandler);
                    break;
            }
        }
        itor.Dispose();
    }

    /// <summary>
    /// Counts one finished load per call and ignores the loaded data and arguments.
    /// </summary>
    public void CompleteHandler(object data, object args)
    {
        m_Progress++;
    }

    public float Progress
    {
        get
        {
            return (float)m_Progress / (float)m_Total;
        }

    }
}
