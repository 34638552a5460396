namespace SOLRELIO.Client
{
    /// <summary>One choice of an enumerated data item: its name, device value and shown text.</summary>
    public class EnumItem
    {
        public EnumItem(string name, object value, string text)
        {
            Name = name;
            Value = value;
            Text = text;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
