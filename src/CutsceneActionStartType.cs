/// <summary>
/// When a cutscene action starts, relative to the other actions or to the cutscene time.
/// </summary>
public enum CutsceneActionStartType
{
	AfterLastActionStarts,
	AfterLastActionFinishes,
	AfterCustomActionStarts,
	AfterCustomActionFinishes,
	AtGivenTime
}
