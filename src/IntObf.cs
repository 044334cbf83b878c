/// <summary>
/// An int kept XOR-ed with a random key of its own, so the plain value never sits in memory for a
/// memory scanner to find. Every write takes a new key; Value reads the number back exactly.
/// </summary>
public class IntObf
{
    static readonly System.Random keys = new System.Random();

    private int key;
    private int hidden;

    public IntObf(int value)
    {
        Value = value;
    }

    public int Value
    {
        get { return hidden ^ key; }
        set
        {
            key = keys.Next(int.MinValue, int.MaxValue);
            hidden = value ^ key;
        }
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
