/*
 * Holds an Application event log handle; its source starts as "Model Server Service" and EvtSource
 * can change it.
 */
using System.Diagnostics;

public class ModelServerIO 
{
    private EventLog m_Evt;

    public ModelServerIO()
    {
        m_Evt = new EventLog("Application");
        m_Evt.Source = "Model Server Service";
    }

    public string EvtSource
    {
        get { return m_Evt.Source; }
        set { m_Evt.Source = value; }
    }

}
