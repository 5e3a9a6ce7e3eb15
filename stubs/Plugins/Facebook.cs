// Stand-in for the social-share plug-in's link data (Facebook): it holds the values the game sets.
public static class Facebook
{
	public static string LinkName { get; set; }
	public static string LinkURL { get; set; }
	public static string Description { get; set; }
}
