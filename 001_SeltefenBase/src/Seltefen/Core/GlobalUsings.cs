global using System;
global using System.Linq;
global using System.Collections.Generic;
global using System.Runtime.InteropServices;
global using System.Net;

global using Seltefen.Base.Models;
global using Seltefen.Base.Models.Settings;
global using Seltefen.Base.Models.ViewModels;
global using Seltefen.Base.Models.Transfer;
global using Seltefen.Base.Models.Logics;
global using Seltefen.Core;

global using Microsoft.AspNetCore;
global using Microsoft.AspNetCore.Hosting;
global using Microsoft.Extensions.Hosting;

namespace Seltefen.Core
{
    /// <summary>
    /// The global usings above apply to every file in this project, so removing one can break files
    /// that never import that namespace themselves.
    /// </summary>
    public partial class Program
    {
    }
}
