/*
 * Holds three public integer fields. Because it is a mutable struct, each assignment copies all
 * three values.
 */
namespace Zensatec.ClientModel.Cache
{
    public struct GroupingMetadata
    {
        public int Name;
        public int Duration;
        public int Folder;
    }
}
