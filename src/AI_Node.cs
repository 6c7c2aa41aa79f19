/*
 * Holds one editable rule for an AI: a name, eight sensor ranges and four actuator values,
 * optionally mirrored onto a UI button's text. The rule is read from a comma-separated string by
 * ParserAIString and written back by ToAIString. CheckNode tests sensor readings against the
 * ranges and, on a match, hands back the actuator values. Init must fill the Sensor slots before
 * parsing or copying, because both write into the existing Sensor objects.
 */
using UnityEngine;
using System.Diagnostics;

using UnityEngine.UI;

using System;

/// <summary>
/// An inclusive integer range that one sensor reading must fall within for its node to match.
/// </summary>
public class Sensor
{
    public int Min = 0;
    public int Max = 0;

    public Sensor(int min, int max)
    {
        Min = min;
        Max = max;
    }
}

public class AI_Node
{
    public int index;
    public Button NodeButton = null;
    Text NodeText = null;

    public string Name;

    /// <summary>
    /// These counts fix the array sizes and the expected field count of the text format, so all
    /// nodes have the same shape.
    /// </summary>
    static int SensorNum = 8;
    static int ActuatorNum = 4;

    //存储数据区
    public Sensor[] Sensors = new Sensor[SensorNum];
    public int[] Actuators = new int[ActuatorNum];

    //========================解析函数

    public AI_Node()
    {
        Init();
    }

    //编辑处理
    public void Init()
    {
        Sensors[0] = new Sensor(0, 255);  //颜色传感器
        Sensors[1] = new Sensor(0, 1000000);  //超声波传感器
        Sensors[2] = new Sensor(0, 1);
        Sensors[3] = new Sensor(0, 1);
        Sensors[4] = new Sensor(0, 1);
        Sensors[5] = new Sensor(0, 1);
        Sensors[6] = new Sensor(0, 1);
        Sensors[7] = new Sensor(0, 1);

        Actuators[0] = 25;
        Actuators[1] = 0;
        Actuators[2] = 0;
        Actuators[3] = 0;
    }

    /// <summary>
    /// Finds the button's child named "Text" only once and caches it; if there is no button, only
    /// the name is stored.
    /// </summary>
    public void SetName(string name)
    {
        Name = name;
        if (NodeButton == null)
            return;
        if (NodeText == null)
        {
            NodeText = NodeButton.transform.Find("Text").GetComponent<Text>();
        }
        if (NodeText == null)
            return;
        NodeText.text = Name;
    }

    //解析
    public void ParserAIString(string str)
    {
        try
        {
            string[] Sps = { "," };
            string[] subStrs = str.Split(Sps, StringSplitOptions.RemoveEmptyEntries);

            // With 8 sensors and 4 actuators this is 8*2+4+1 = 21 fields. Empty fields are dropped
            // by the split, so an empty field changes the count and the string is ignored.
            if (subStrs.Length != SensorNum * 2 + ActuatorNum + 1) //8个输入，2(min,max)，4个输出， 一个name
            {
                return;
            }
            // A non-integer field throws here, before anything is set, and the node stays unchanged.
            for (int i = 1; i < subStrs.Length; i++)
                Convert.ToInt32(subStrs[i]);
            Name = subStrs[0];

            //处理输入
            int index = 1;
            for (int i = 0; i < SensorNum; i++)
            {
                Sensors[i].Min = Convert.ToInt32(subStrs[index]);
                Sensors[i].Max = Convert.ToInt32(subStrs[index + 1]);
                index += 2;
            }

            //处理输出
            for (int i = 0; i < ActuatorNum; i++)
            {
                Actuators[i] = Convert.ToInt32(subStrs[index]);
                index++;
            }

            SetName(Name);  //设置AI编辑节点按钮上的字符串
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.Log(ex.Message);
        }
    }

    //转为AI需要的字符串格式
    public string ToAIString()
    {
        string tmp = "";
        tmp += Name + ",";
        for (int i = 0; i < SensorNum; i++)
        {
            tmp += Sensors[i].Min + "," + Sensors[i].Max+",";
        }

        for (int i = 0; i < ActuatorNum; i++)
        {
            if (i == ActuatorNum - 1)
                tmp += Actuators[i] + ";";
            else
                tmp += Actuators[i] + ",";
        }
        return tmp;
    }

    public override string ToString()
    {
        return Name;
    }

    //copy数据
    public void CopyData(AI_Node node)
    {
        if (node == null)
            return;
        // The name is assigned directly rather than through SetName, so the button text is not
        // refreshed. The values are copied into this node's own Sensor objects, so the two nodes
        // share no objects.
        Name = node.Name;
        for (int i = 0; i < Sensors.Length; i++)
        {
            Sensors[i].Min = node.Sensors[i].Min;
            Sensors[i].Max = node.Sensors[i].Max;
        }
        for (int i = 0; i < Actuators.Length; i++)
        {
            Actuators[i] = node.Actuators[i];
        }
    }

    //检察节点，用于寻找当前节点是否在数据段
    //bean.sensors概率范围处理
    public bool CheckNode(int[] sensors, int[] actuators)
    {
        // A node matches only if every reading lies inclusively within its range. For example, a
        // reading of 128 passes sensor 0 (0..255), but any value other than 0 or 1 fails sensors 2
        // to 7. Only on a match are the actuator values written into the caller's array, which
        // must already have length 4.
        if (sensors == null || sensors.Length != Sensors.Length)
            return false;
        if (actuators == null || Actuators.Length != actuators.Length)
            return false;
        //处理输入
        for (int i = 0; i < Sensors.Length; i++)
        {
            if (sensors[i] < Sensors[i].Min || sensors[i] > Sensors[i].Max)
                return false;
        }

        //处理输出
        for (int i = 0; i < Actuators.Length; i++)
        {
            actuators[i] = Actuators[i];
        }
        return true;
    }
}
