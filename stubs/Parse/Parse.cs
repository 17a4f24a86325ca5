// Stand-in for the Parse SDK: the game only names its namespace (`using Parse;`), which needs a type to exist.
namespace Parse
{
	public static class ParseStandIn { }
}
