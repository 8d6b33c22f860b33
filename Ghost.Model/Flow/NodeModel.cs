/*
 * One node of a flow graph, holding its type and canvas position. It refers to other nodes by Guid
 * through a next node, true and false branch ports, and an error port.
 */
using Ghost.Core.Enums;

namespace Ghost.Model.Flow;

public class NodeModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public NodeType NodeType { get; set; }

    public Guid NextNodeId { get; set; }

    public Guid TruePortId { get; set; }
    public Guid FalsePortId { get; set; }

    public Guid ErrorPortId { get; set; }

    public int LocationX { get; set; }
    public int LocationY { get; set; }
}
