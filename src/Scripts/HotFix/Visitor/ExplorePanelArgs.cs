/*
 * Input for ExplorePanel: title, travel distance, progress fraction, and a callback that receives
 * the chosen adventurer ids.
 */
using System;
using System.Collections.Generic;


public class ExplorePanelArgs
{
    public String Title;
    public Single Distance;
    public Action<List<Int64>, System.Object> Callback;
    public System.Object CallbackArgs;
    public Single Progress;
}
