/*
 * Turns every value of the AnimeType enum into a display item of numeric id and name, for the
 * search window to list and look up. The list is built once, lazily, from each enum member's
 * DescriptionAttribute. GetTypeName reads this shared list to turn an id back into its name.
 * Setting either property raises a change notification so bound views update.
 */
using FirstFloor.ModernUI.Presentation;
using Zensatec.Entity.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PeldeRen.Client.AppWindow
{
    /// <summary>
    /// 番剧类型在查询窗口中展示的条目
    /// </summary>
    public class AnimeTypeViewItem : NotifyPropertyChanged
    {
        /// <summary>
        /// 番剧类型ID
        /// </summary>
        public int TypeId
        {
            get
            {
                return typeId;
            }
            set
            {
                typeId = value;
                OnPropertyChanged(nameof(TypeId));
            }
        }

        /// <summary>
        /// 番剧类型名称
        /// </summary>
        public string TypeName
        {
            get
            {
                return typeName;
            }
            set
            {
                typeName = value;
                OnPropertyChanged(nameof(TypeName));
            }
        }

        /// <summary>
        /// 通过ID查询番剧类型名称
        /// </summary>
        /// <param name="typeId">ID</param>
        /// <returns>名称</returns>
        internal static string GetTypeName(int typeId)
        {
            // First throws InvalidOperationException when no item has this id, for example an int
            // cast from a value outside AnimeType. The first call here also builds AllTypes.
            return AllTypes.Value.First(vi => vi.TypeId == typeId).TypeName;
        }
        private int typeId;
        private string typeName;
        public AnimeTypeViewItem() { }
        /// <summary>
        /// Built on the first read of Value. The true argument makes that build thread-safe, so
        /// callers racing on first access get one shared list.
        /// </summary>
        internal static Lazy<ReadOnlyCollection<AnimeTypeViewItem>> AllTypes
            = new Lazy<ReadOnlyCollection<AnimeTypeViewItem>>(() =>
            {
                return Enum.GetValues(typeof(AnimeType)).OfType<AnimeType>()
                   .Select(at =>
                   {
                       var ret = new AnimeTypeViewItem { TypeId = (int)at };
                       // Looks up the enum member by the value's name and reads its
                       // DescriptionAttribute. A member without one gets an empty string, never
                       // null.
                       ret.TypeName = typeof(AnimeType).GetMember(at.ToString())?.FirstOrDefault()?
                           .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false)
                           .OfType<System.ComponentModel.DescriptionAttribute>()?
                           .FirstOrDefault()?.Description ?? string.Empty;
                       return ret;
                   }).ToList().AsReadOnly();
            }, true);
    }
}
