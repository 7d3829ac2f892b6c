namespace AutoChess
{
    public enum GameState
    {
        Prepare,
        Ready,
        Round,
        EndRound,
        Lose,
    }

    public enum EndRoundResult
    {
        Win,
        Lose,
        Draw,
    }

    public enum ArtefactType
    {
        Sword,
        Shield,
        Ring,
        Amulet,
    }
}
