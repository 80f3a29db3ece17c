/*
 * Builds the JSON shape of a logic graph for tests, using the same keys that LogicTests sends to
 * the admin save endpoint and that LogicsService.SaveLogic stores. Op and Link each add entries to
 * the two shared objects and return the same instance, so calls chain. Json wraps the operators
 * and links gathered so far.
 */
using Newtonsoft.Json.Linq;

namespace Seltefen.Tests
{
    /// <summary>A logic graph as the editor's getData() writes it.</summary>
    internal sealed class Graph
    {
        readonly JObject operators = new(), links = new();

        public Graph Op(string id, string type, object custom = null, params string[] outputs)
        {
            var o = custom == null ? new JObject() : JObject.FromObject(custom);
            o["customType"] = type;
            var outs = new JObject();
            foreach (var k in outputs.Length == 0 ? new[] { "output_1" } : outputs) outs[k] = new JObject { ["label"] = k };
            // Types starting with OpTrigger get no inputs. Every other operator gets a single
            // input_1, which is the connector that Link always targets.
            var ins = type.StartsWith("OpTrigger") ? new JObject() : new JObject { ["input_1"] = new JObject { ["label"] = "in" } };
            o["properties"] = new JObject { ["title"] = type, ["inputs"] = ins, ["outputs"] = outs };
            operators[id] = o;
            return this;
        }

        public Graph Link(string from, string output, string to)
        {
            // The key is the link count before this link is added, so links are numbered 0, 1, 2
            // in the order they are added. Both sub-connectors are fixed at 0.
            links[links.Count.ToString()] = new JObject { ["fromOperator"] = from, ["fromConnector"] = output, ["fromSubConnector"] = 0, ["toOperator"] = to, ["toConnector"] = "input_1", ["toSubConnector"] = 0 };
            return this;
        }

        public JObject Json => new() { ["operators"] = operators, ["links"] = links };
    }
}
