/// <summary>
/// Empty common base shared by every table row DTO in this document.
/// </summary>
public class EVVIVIABaseDTO
{
}
