/*
 * Holds a label design page and rebuilds and binds its glyphs for printing; the page has panels,
 * origin, scale, margins, grid and data bindings. RestoreDesignPage recreates each panel's glyph
 * and applies the bindings whose ObjectId matches a panel's ComponentName. For receipt labels it
 * also collects the repeating-part panels. Bind feeds named values to every glyph and sets its
 * visibility, after pulling the page-level autoresize and rotation settings out of the same
 * values. Clone returns a page with its own restored panel copies that shares the binding
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

namespace Alnotor.Printing.Labels
{
    public partial class DesignPageInfo
    {
        #region DesignPage
        TransformationPanelInfo[] panels;
        Point pageOrigin;
        float pageScale;
        PrintingPageInfo pageInfo;

        /// <summary>
        /// Created once and exposed without a setter; clones share this same instance.
        /// </summary>
        DataBindingCollection bindingCollection = new DataBindingCollection();

        Size gridSize = Size.Empty;
        Margins margins;

        bool isReceiptLbl;

        public DesignPageInfo()
        {
        }

        public TransformationPanelInfo[] Panels
        {
            get { return panels; }
            set { panels = value; }
        }

        public Point PageOrigin
        {
            get { return pageOrigin; }
            set { pageOrigin = value; }
        }

        public float PageScale
        {
            get { return pageScale; }
            set { pageScale = value; }
        }

        public PrintingPageInfo PrintingPageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        public DataBindingCollection BindingCollection
        {
            get { return bindingCollection; }
        }

        public Margins Margins
        {
            get { return margins; }
            set { margins = value; }
        }

        public Size GridSize
        {
            get { return gridSize; }
            set { gridSize = value; }
        }

        public bool IsReceiptLbl
        {
            get { return isReceiptLbl; }
            set { isReceiptLbl = value; }
        }

        private TransformationPanelInfo[] ClonePanels()
        {
            var result = new TransformationPanelInfo[panels.Length];
            for (int i = 0; i < panels.Length; i++)
            {
                result[i] = panels[i].Clone();
            }
            return result;
        }

        /// <summary>
        /// Defaults to true; only Bind, SetAutoresize and BindAutoresize change it.
        /// </summary>
        bool autoresize = true;
        public bool AutoResize
        {
            get { return autoresize; }
        }
        /// <summary>
        /// Rotation read from the values given to Bind; reset to 0 at the start of each Bind.
        /// </summary>
        int rotateLbl = 0;
        public int RotateLbl
        {
            get
            {
                return rotateLbl;
            }
        }

        internal ForResizePageInfo ForResizePageInfo { get; set; }

        /// <summary>
        /// PrintingPageInfo and the panels are cloned, while margins and the binding collection are
        /// shared by reference. The name, autoresize, rotation and ForResizePageInfo are not
        /// carried over. RestoreDesignPage runs after IsReceiptLbl is set, so a receipt label's
        /// repeating parts are collected on the copy too.
        /// </summary>
        public DesignPageInfo Clone()
        {
            var clone = new DesignPageInfo
            {
                PrintingPageInfo = PrintingPageInfo.Clone(),
                margins = margins,
                PageScale = pageScale,
                GridSize = GridSize,
                bindingCollection = BindingCollection,
                panels = ClonePanels(),
                pageOrigin = pageOrigin,
                IsReceiptLbl = isReceiptLbl
            };
            clone.RestoreDesignPage();
            return clone;
        }
        #endregion

        #region RepeatingPart
        //If we have printing with dynamic data, we must clone some things time to time
        public List<TransformationPanelInfo> repetitivePartPanels;

        public List<TransformationPanelInfo> RepetitivePartPanels { get { return repetitivePartPanels; } }

        /// <summary>
        /// Rebuilds the list from scratch and skips null panels. Each panel whose component is a
        /// RepetitivePartGlyph is added and given the full panel array to restore against.
        /// </summary>
        public void RestoreRepetitivePartGlyphs()
        {
            repetitivePartPanels = new List<TransformationPanelInfo>();

            foreach (var panel in panels)
            {
                if (panel != null && panel.Component is RepetitivePartGlyph)
                {
                    var rpGlyph = panel.Component as RepetitivePartGlyph;
                    repetitivePartPanels.Add(panel);
                    rpGlyph.Restore(panels);
                }
            }
        }

        #endregion

        #region RestoreLabelInfo 

        /// <summary>
        /// Requires panels to be set and each ComponentName to be non-null, since names become
        /// dictionary keys. When names repeat, the later panel receives the binding. Bindings that
        /// name no panel are ignored.
        /// </summary>
        public void RestoreDesignPage()
        {
            var panelsByName = new Dictionary<string, Glyph>();
            foreach (var panel in panels)
            {
                var glyph = panel.Restore();
                glyph.ComponentName = panel.ComponentName;
                panelsByName[panel.ComponentName] = glyph;
            }

            foreach (DataBinding dataBinding in BindingCollection)
            {
                if (panelsByName.ContainsKey(dataBinding.ObjectId))
                {
                    panelsByName[dataBinding.ObjectId].SetBindingName(dataBinding);
                }
            }
            if (IsReceiptLbl)
            {
                RestoreRepetitivePartGlyphs();
            }

        }

        const string pageAutoResize = "__LblPageAutoResize__";
        const string rotateLblStr = "__LblAngle__";
        const string labelName = "__LblName__";

        /// <summary>
        /// The autoresize key is removed from the caller's dictionary, so glyphs and visibility
        /// expressions never see it. A second Bind with the same dictionary therefore leaves
        /// autoresize true. The rotation key stays in the dictionary. Each glyph is bound before
        /// its visibility expression is evaluated against the same values.
        /// </summary>
        public void Bind(Dictionary<string, object> dict)
        {
            autoresize = true;
            rotateLbl = 0;

            if (dict.ContainsKey(pageAutoResize))
            {
                var autoResizeTemp = GetValueFromDictionary<bool>(dict, pageAutoResize);
                if (autoResizeTemp != null)
                {
                    autoresize = autoResizeTemp.Value;
                }
                dict.Remove(pageAutoResize);
            }

            if (dict.ContainsKey(rotateLblStr))
            {
                var rotateLblTemp = GetValueFromDictionary<int>(dict, rotateLblStr);
                if (rotateLblTemp != null)
                {
                    rotateLbl = rotateLblTemp.Value;
                }
            }

            var visibleEvaluator = new GlyphVisibleEvaluator(dict);
            foreach (var panel in panels)
            {
                var glyph = panel.GlyphInfo.Glyph;
                glyph.Bind(dict);
                glyph.Visible = visibleEvaluator.EvalVisible(glyph.GlyphVisible);
            }
        }

        const string _defaultName = "ZalvaVik - Label";
        string _name;

        /// <summary>
        /// Falls back to the default constant when the stored name is null or empty.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    return _defaultName;
                }
                else
                {
                    return _name;
                }
            }
            set
            { _name = value; }
        }

        /// <summary>
        /// Also true when the name was set explicitly to the default string.
        /// </summary>
        public bool IsDefaultName
        {
            get
            {
                if (Name.Equals(_defaultName))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Only the first matching key counts. A value that is not a string yields null, so Name
        /// reverts to the default. values must be at least as long as keys.
        /// </summary>
        public void SetLabelName(string[] keys, object[] values)
        {
            if (keys == null)
                return;
            if (values == null)
                return;
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] == labelName)
                {
                    _name = values[i] as string;
                    return;
                }
            }
        }

        /// <summary>
        /// Resets autoresize to true, then applies the first matching key only when its value is a
        /// bool.
        /// </summary>
        public void SetAutoresize(string[] keys, object[] values)
        {
            autoresize = true;
            if (keys != null)
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i] == pageAutoResize)
                    {
                        object autoResize = values[i];
                        if (autoResize is bool)
                        {
                            autoresize = (bool)autoResize;
                        }
                        return;
                    }
                }
        }

        /// <summary>
        /// Binds the values, then forces autoresize back to true whatever they held. A null
        /// dictionary skips only the binding.
        /// </summary>
        public void BindAutoresize(Dictionary<string, object> dict)
        {
            if (dict != null)
                this.Bind(dict);

            autoresize = true;
        }



        /// <summary>
        /// Null or empty keys are skipped, and a repeated key keeps its last value; data must be at
        /// least as long as keys. The returned dictionary has passed through Bind, so it no longer
        /// holds the autoresize key.
        /// </summary>
        public Dictionary<string, object> Bind(string[] keys, object[] data)
        {
            var dict = new Dictionary<string, object>();
            for (int i = 0; i < keys.Length; i++)
            {
                string key = keys[i];
                var value = data[i];
                if (!string.IsNullOrEmpty(key))
                {
                    dict[key] = value;
                }
            }
            this.Bind(dict);
            return dict;
        }
        #endregion 
    }
}
