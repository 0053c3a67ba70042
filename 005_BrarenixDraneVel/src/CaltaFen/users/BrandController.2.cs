using System;
using System.Data.SQLite;

namespace Brarenix.DraneVel.CaltaFen.users
{
    partial class BrandController
    {
        /// <summary>
        /// One lock shared by every BrandController instance, being static.
        /// </summary>
        private static readonly Object _syncLogObject = new Object();

    }
}
