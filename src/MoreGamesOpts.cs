/// <summary>
/// More-games experiment variants (Experiments.MoreGamesOpts).
/// </summary>
public enum MoreGamesOpts
{
    None = 0
}
