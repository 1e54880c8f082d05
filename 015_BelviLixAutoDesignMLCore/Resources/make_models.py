# Writes the small hand-set ONNX models and the k-means stats file that 015 loads from Resources/.
# Run with Debian's python3-onnx and python3-numpy: /usr/bin/python3 make_models.py
# The weights are set by hand from the meaning of the features (no training data is shipped).
import numpy as np
from onnx import helper, TensorProto, numpy_helper, save

OPSET = [helper.make_opsetid("", 13)]
F = TensorProto.FLOAT


def const(name, array, dtype=np.float32):
    return numpy_helper.from_array(np.asarray(array, dtype=dtype), name)


def save_model(path, nodes, inputs, outputs, inits):
    graph = helper.make_graph(nodes, path.split(".")[0], inputs, outputs, inits)
    save(helper.make_model(graph, opset_imports=OPSET, producer_name="make_models.py"), path)


def heads(x, w, b, sizes, prefix="output"):
    """Linear heads: logits = x @ w + b, split into one output per routing parameter."""
    names = [prefix + str(i) for i in range(len(sizes))]
    nodes = [helper.make_node("MatMul", [x, "W"], ["xw"]),
             helper.make_node("Add", ["xw", "B"], ["logits"]),
             helper.make_node("Split", ["logits", "split"], names, axis=1)]
    inits = [const("W", w), const("B", b), const("split", sizes, np.int64)]
    outs = [helper.make_tensor_value_info(n, F, [1, s]) for n, s in zip(names, sizes)]
    return nodes, inits, outs


def gather(x, idx, out="sel"):
    return helper.make_node("Gather", [x, "idx"], [out], axis=1), const("idx", idx, np.int64)


# rc_fe_model: 224x224 RGB floor plan (HWC floats) -> the three colour channels and their mean,
# each averaged over 7x7 pixel cells: 4 x 32 x 32 = 4096 features.
nodes = [helper.make_node("Reshape", ["data", "hwc"], ["img"]),
         helper.make_node("Transpose", ["img"], ["chw"], perm=[0, 3, 1, 2]),
         helper.make_node("ReduceMean", ["chw"], ["gray"], axes=[1], keepdims=1),
         helper.make_node("Concat", ["chw", "gray"], ["channels"], axis=1),
         helper.make_node("AveragePool", ["channels"], ["pooled"], kernel_shape=[7, 7], strides=[7, 7]),
         helper.make_node("Reshape", ["pooled", "flat"], ["flatten_70"])]
save_model("rc_fe_model.onnx", nodes, [helper.make_tensor_value_info("data", F, [1, 150528])],
           [helper.make_tensor_value_info("flatten_70", F, [1, 4096])],
           [const("hwc", [1, 224, 224, 3], np.int64), const("flat", [1, 4096], np.int64)])

# rc_class_model: 4099 features [short route, prefer far from wall, spacing, image...] -> 2 data categories.
# The category is the far-from-wall preference (feature 1).
g, gi = gather("input", [1])
nodes = [g, helper.make_node("MatMul", ["sel", "W"], ["xw"]), helper.make_node("Add", ["xw", "B"], ["logits"]),
         helper.make_node("Softmax", ["logits"], ["probabilities"], axis=1)]
save_model("rc_class_model.onnx", nodes, [helper.make_tensor_value_info("input", F, [1, 4099])],
           [helper.make_tensor_value_info("probabilities", F, [1, 2])],
           [gi, const("W", [[-10, 10]]), const("B", [5, -5])])

# rc_kmeans: distances of the option features to two cluster centres (one per data category).
centres = np.array([[0, 0, 1 / 3], [0, 1, 1 / 3]], np.float32)
g, gi = gather("input", [0, 1, 2])
nodes = [g, helper.make_node("Unsqueeze", ["sel", "ax1"], ["x3"]),
         helper.make_node("Sub", ["x3", "C"], ["diff"]),
         helper.make_node("ReduceSumSquare", ["diff"], ["sq"], axes=[2], keepdims=0),
         helper.make_node("Sqrt", ["sq"], ["scores"]),
         helper.make_node("ArgMin", ["scores"], ["label"], axis=1, keepdims=0)]
save_model("rc_kmeans.onnx", nodes, [helper.make_tensor_value_info("input", F, [1, 4099])],
           [helper.make_tensor_value_info("label", TensorProto.INT64, [1]),
            helper.make_tensor_value_info("scores", F, [1, 2])],
           [gi, const("ax1", [1], np.int64), const("C", centres)])
with open("rc_kmeans_data_score_stats.st", "w") as f:
    f.write("0.1 0.15\n0.1 0.15\n")

# rc_pp_model: 4100 features [category, short route, prefer far from wall, spacing, image...] -> 13 heads.
# Heads 0-11 are costs (class / 2), head 12 the return side. Defaults come from the bias; the
# wall cost rises when far from wall is preferred, the bend cost falls for the shortest route.
sizes = [10] * 12 + [2]
w, b = np.zeros((4, sum(sizes)), np.float32), np.zeros(sum(sizes), np.float32)
off = np.cumsum([0] + sizes)
for h in range(12):
    b[off[h] + 2] = 4  # cost 1.0
b[off[0] + 2], b[off[0] + 3] = 0, 4  # kitchen cost 1.5
b[off[10] + 2] = 0
b[off[10] + 4] = 4  # bend cost 2.0
w[1, off[10] + 1] = 8  # shortest route: bend cost 0.5
b[off[11] + 2] = 0
b[off[11] + 6] = 4  # obstacle cost 3.0
w[2, off[9] + 6] = 8  # far from wall: wall cost 3.0
b[off[12]] = 4  # return side 1
g, gi = gather("input", [0, 1, 2, 3])
n, i, o = heads("sel", w, b, sizes)
save_model("rc_pp_model.onnx", [g] + n, [helper.make_tensor_value_info("input", F, [1, 4100])], o, [gi] + i)

# ufh_class_model: 155 features -> 8 data categories, from the external-wall share (136), the
# thicker-piping flag (148) and the cold-area distance (154): no external wall 0, one 2, with
# thicker piping 4 (cold area about 500) or 6 (about 1000). Odd categories are not predicted.
w = np.zeros((3, 8), np.float32)
b = np.full(8, -100, np.float32)
w[:, 0], b[0] = [-40, 0, 0], 10
w[:, 2], b[2] = [40, -30, 0], -10
w[:, 4], b[4] = [40, 20, -40], -10
w[:, 6], b[6] = [40, 20, 40], -54
g, gi = gather("input", [136, 148, 154])
nodes = [g, helper.make_node("MatMul", ["sel", "W"], ["xw"]), helper.make_node("Add", ["xw", "B"], ["logits"]),
         helper.make_node("Softmax", ["logits"], ["probabilities"], axis=1)]
save_model("ufh_class_model.onnx", nodes, [helper.make_tensor_value_info("input", F, [1, 155])],
           [helper.make_tensor_value_info("probabilities", F, [1, 8])], [gi, const("W", w), const("B", b)])

# ufh_pp_model: 156 features -> 11 heads, from the category (0), the external-wall share (137),
# the entry point (139, 140) and the thicker-piping flag (149). The path-follow preference is 0 for
# an unclassified room (-1), 1 for categories 0-3 and 2 for 4-7 (thicker piping); the start point
# is the corner or edge middle nearest the entry point; the external-wall cell value rises with
# external walls.
sizes = [3, 4, 4, 4, 4, 4, 5, 5, 5, 2, 8]
defaults = [1, 2, 1, 2, 1, 1, 2, 2, 4, 1]
w, b = np.zeros((5, sum(sizes)), np.float32), np.zeros(sum(sizes), np.float32)
off = np.cumsum([0] + sizes)
for h, d in enumerate(defaults):
    b[off[h] + d] = 4
w[0, off[0]:off[0] + 3], b[off[0]:off[0] + 3] = [-8, 0, 1], [-4, 2, -1]
w[1, off[4] + 3] = 16
points = [(0, 0), (0, .5), (0, 1), (.5, 1), (1, 1), (1, .5), (1, 0), (.5, 0)]
for j, (px, py) in enumerate(points):
    w[2, off[10] + j], w[3, off[10] + j] = 20 * px, 20 * py
    b[off[10] + j] = -10 * (px * px + py * py)
g, gi = gather("input", [0, 137, 139, 140, 149])
n, i, o = heads("sel", w, b, sizes)
save_model("ufh_pp_model.onnx", [g] + n, [helper.make_tensor_value_info("input", F, [1, 156])], o, [gi] + i)
