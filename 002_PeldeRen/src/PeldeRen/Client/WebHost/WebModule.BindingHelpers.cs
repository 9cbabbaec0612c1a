/*
 * Supplies WebModule with small static accessors that cast an object argument to its concrete type
 * and read or write one member, covering video files, login results, the user manager, danmaku
 * items and the Nancy request. It also wraps Guid creation, the current UTC time and the
 * difference between two times. Each cast throws InvalidCastException for an object of another
 * type, and a null argument reaching a member access throws NullReferenceException.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using Torlatro.Cache;
using Torlatro.DmEngine;
using Torlatro.EventService;
using Nancy;
using QRCoder;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Caching;
using System.Runtime.CompilerServices;
using FirstFloor.ModernUI.Presentation;
using IO.Swagger;

namespace PeldeRen.Client.WebHost
{
    public partial class WebModule : NancyModule
    {
        private partial struct BindingHelpers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static long GetEpisodeId(object videoFile)
            {
                return ((VideoFile)videoFile).EpisodeId;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetUserStatus(object userManager)
            {
                return ((IUserManager)userManager).Status;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static LoginStatus GetLoginStatus(object loginResult)
            {
                return ((LoginResult)loginResult).LoginStatus;
            }

            /// <summary>
            /// The four DmItem setters only assign; a caller fills one item by calling them in
            /// turn.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetDanmakuTime(object item, float time)
            {
                ((DmItem)item).Time = time;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetDanmakuMode(object item, TextMode mode)
            {
                ((DmItem)item).Mode = mode;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetDanmakuColor(object item, int color)
            {
                ((DmItem)item).Color = color;
            }

            /// <summary>
            /// message must be a string or null; any other object fails the cast.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetDanmakuMessage(object item, object message)
            {
                ((DmItem)item).Message = (string)message;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Guid CreateGuid()
            {
                return Guid.NewGuid();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetUserName(object loginResult)
            {
                return ((LoginResult)loginResult).UserName;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetUserHostAddress(object request)
            {
                // UserHostAddress is Nancy's record of the remote client address for this request.
                return ((Nancy.Request)request).UserHostAddress;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static DateTime GetUtcNow()
            {
                return DateTime.UtcNow;
            }

            /// <summary>
            /// Pairs with GetUtcNow to measure elapsed time: 10:00:05 minus 10:00:00 gives a
            /// five-second TimeSpan, and a negative span when left is earlier; DateTime subtraction
            /// ignores Kind.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static TimeSpan SubtractTimes(DateTime left, DateTime right)
            {
                return left - right;
            }
        }
    }
}
