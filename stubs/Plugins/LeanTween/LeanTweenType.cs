// Stand-in for LeanTween's LeanTweenType: the easing curves that the game asks for.
public enum LeanTweenType
{
	linear,
	easeInQuad,
	easeOutQuad,
	easeInCubic,
	easeOutCubic,
	easeOutQuart,
	easeOutQuint,
	easeOutSine,
	easeInOutSine,
	easeOutBack
}
