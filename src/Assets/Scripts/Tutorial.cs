/// <summary>
/// A tutorial step of table Tutorial.
/// </summary>
public class Tutorial
{
    public int Id { get; private set; }
    public bool Completed { get; set; }

    public Tutorial(int id, bool completed)
    {
        Id = id;
        Completed = completed;
    }
}
