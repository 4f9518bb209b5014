/// <summary>
/// Objects that load their state from CSON and save it to CSON.
/// </summary>
public interface ICSONReadiable
{
    void FromCSON(CSON cson);
    void ToCSON(CSON cson);
}
