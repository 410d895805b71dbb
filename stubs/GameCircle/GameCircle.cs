// Stand-in for Amazon GameCircle: the service is not available here. No file of the game calls it:
// GameCircleController removes itself outside the Amazon store, and its handlers and
// AchievementManager's are subscribed to nothing, so no type is needed.
