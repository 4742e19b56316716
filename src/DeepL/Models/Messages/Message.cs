namespace DeepL.Models.Messages
{
    public abstract record Message;
}
