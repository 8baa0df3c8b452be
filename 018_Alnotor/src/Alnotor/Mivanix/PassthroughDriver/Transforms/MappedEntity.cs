namespace Alnotor.Mivanix.PassthroughDriver.Transforms
{
    /// <summary>
    /// What a host table maps to: the products book, documents, or a document's current or declared items.
    /// </summary>
    public enum MappedEntity
    {
        Products,
        Documents,
        CurrentItems,
        DeclaredItems
    }
}
