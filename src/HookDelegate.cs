/// <summary>
/// Called with a hook when it ends (hit something or reached its maximum length).
/// </summary>
public delegate void HookDelegate(Hook hook);
