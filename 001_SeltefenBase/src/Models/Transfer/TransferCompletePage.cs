/*
 * Page payload: a title, level-1 menu entries and level-2 entries, all initialised so that none is
 * null.
 */
using Seltefen.Base.Models.DB;
using System.Collections.Generic;

namespace Seltefen.Base.Models.Transfer
{
    public class TransferCompletePage
    {

        public string PageTitle = "";
        public List<UIMenuLvl1Entry> leftMenu = new List<UIMenuLvl1Entry>();
        public List<UIMenuLvl2Entry> viewModel = new List<UIMenuLvl2Entry>();
    }
}
