namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// A category of stamps, as StampCategory reads it from the server.
    /// </summary>
    public interface IStampCategory
    {
        int Id { get; }

        int TypeId { get; }

        string Label { get; }
    }
}
