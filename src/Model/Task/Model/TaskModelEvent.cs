/// <summary>
/// Event keys for a task model: a general update, drawing a task and completing a task.
/// </summary>
public enum TaskModelEvent
{
    Update,
    TaskDraw,
    TaskComplete,
}
