/*
 * One XML-deserialized row of the UDP command table; ResponseValue converts its offset and length
 * text to integers when parsing replies.
 */
using System.Xml.Serialization;

namespace TCP_UDP
{
    public class TCP_Commands
    {
        public string Command { get; set; }
        public string AnswerCheck { get; set; }
        public string StringPos { get; set; }
        public string FromStringPosToValue { get; set; }
        public string ValueStringLength { get; set; }
        public string VariableName { get; set; }

    }
}
