/*
 * Versioned filter set returning plain keywords and regex patterns as separate string arrays.
 */
namespace Zensatec.Entity.Model;

public class FilterResponseV2
{
    public int version { get; set; }
    public string[] keyword { get; set; }
    public string[] regex { get; set; }
}
