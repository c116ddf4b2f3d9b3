/*
 * Declares GameGoogleLogin, a class with no members.
 */
using Obsario.Util;
using Obsario.DataEntities;

public class GameGoogleLogin
{
}
