/// <summary>
/// The game's achievements; the value is the platform achievement id. The chapter ones must stay
/// consecutive: chapter n maps to ChapterOne + n - 1.
/// </summary>
public enum SpheroidsAchievement
{
	ChapterOne = 0,
	ChapterTwo,
	ChapterThree,
	ChapterFour,
	ChapterFive,
	ChapterSix,
	ChapterSeven,
	ChapterEight,
	BallBuster,
	BallAnihilation,
	BallGenocide,
	RichBoy,
	Millionaire,
	GoneShopping,
	DemolitionMan,
	ClockNotTicking
}
