/*
 * Season entry given as year, month and name; nothing limits the numbers.
 */
namespace Zensatec.Entity.Model;

public class BangumiSeason
{
    public int year { get; set; }
    public int month { get; set; }
    public string seasonName { get; set; }
}
