/*
 * Holds the calculator's saved state: two history lists, an equation stack, the graph items and
 * the canvas settings. All of it is stored as one XML element named after this class's full type
 * name. Read finds that element under a given root and hands each child node to the part that owns
 * it. Write opens the same element and has each part write itself in the same order before closing
 * it. The constructor creates all five parts, so Read fills existing objects instead of replacing
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using CommonUtils;
using CommonUtils.GraphicalCanvas;

namespace Calculator
{  
    // keep all graph related items in one place
    public class CalcConfig
    {
        #region History Lists
        public HistoryList InputHistory
        {
            get; set;
        }

        public HistoryList VariablesHistory
        {
            get; set;
        }

        public EquationStack Stack
        {
            get;
            // Only the two history lists can be replaced from outside; the stack, graph items and
            // canvas settings keep the instances made in the constructor.
            private set;
        }

        public GraphItemCollection GraphItems
        {
            get;
            private set;
        }

        public GraphCanvasConfig CanvasConfig
        {
            get;
            private set;
        }
        #endregion

        #region Construction
        public CalcConfig()
        {
            InputHistory = new HistoryList();
            VariablesHistory = new HistoryList();

            Stack = new EquationStack();
            GraphItems = new GraphItemCollection();
            CanvasConfig = new GraphCanvasConfig();
        }
        #endregion

  
        public void Read(XmlElement root)
        {
            // If the root has no child element named with this class's full type name, nothing is
            // read and every part keeps its constructor defaults.
            XmlNode cfg = root[typeof(CalcConfig).ToString()];
            if (cfg != null)
            {
                InputHistory.Read(cfg.SelectSingleNode("list[@name='inputhistory']") as XmlElement);

                VariablesHistory.Read(cfg.SelectSingleNode("list[@name='variablehistory']") as XmlElement);

                Stack.Read(cfg["eqs"]);

                GraphItems.Read(cfg["graphitems"]);

                CanvasConfig.Read(cfg[GraphCanvasConfig.xmlTag]);
            }
        }

        public void Write(XmlTextWriter wr)
        {
            wr.WriteStartElement(typeof(CalcConfig).ToString());

            // History lists
            InputHistory.Write(wr, "inputhistory");
            VariablesHistory.Write(wr, "variablehistory");

            // stack items
            // this would work itself out if they are all implementing iSerializeXml
            Stack.Write(wr);

            // write graph items
            GraphItems.Write(wr);

            // graphs config
            CanvasConfig.Write(wr);

            // close node
            wr.WriteEndElement();
        }
    }
}
