/*
 * Best-first search over block layouts. Init seeds a sorted list of queues keyed by the Step
 * evaluation fx. Start repeatedly expands the oldest step in the lowest-fx queue, trying each
 * visible block from 1 to 9 in all six directions. It stops at the first step whose fx is 0, when
 * more than 10000 layouts have been seen, or when no steps remain. SetResult then stacks the moves
 * from that end step back to, but not including, the start.
 */
using System.Collections.Generic;
using System.Numerics;

public class Solver {
    private Step firstStep;
    private HashSet<BigInteger> hashSet;
    private SortedList<int, Queue<Step>> sortedQueue;
    public bool isComplete;
    public bool isSuccess;
    public Stack<Step> resultStack;

    public void Init(BlockData[] blocks) {
        firstStep = Step.Create(blocks);
        hashSet = new HashSet<BigInteger>(); // 存储访问过的节点
        hashSet.Add(firstStep.hashCode);
        // Keys stay sorted, so Keys[0] is always the lowest evaluation still waiting.
        sortedQueue = new SortedList<int, Queue<Step>>(1000000);
        Queue<Step> queue = new Queue<Step>();
        queue.Enqueue(firstStep);
        sortedQueue.Add(firstStep.fx, queue);
    }

    public void Start() {
        while (sortedQueue.Count > 0) {
            // Visited-layout limit; reaching it ends the search with isSuccess false.
            if (this.hashSet.Count > 10000) break;
            Step step = sortedQueue[sortedQueue.Keys[0]].Dequeue(); // 不断走最短路径，前面几个循环通常会从第一个元素取出
            // Removing emptied queues keeps Keys[0] pointing at a nonempty queue.
            if (sortedQueue[sortedQueue.Keys[0]].Count == 0) // 该评估值的队列取光后移除
                sortedQueue.RemoveAt(0);
            for (int i = 1; i < Common.BLOCK_NUM; i++) { // 第0个是牌面
                if (!step.blockDatas[i].isHidden) {
                    foreach (int j in Common.MOVE_DIRS) {
                        Step nextStep = step.Move(i, j);
                        // Add returns false for a layout that has already been seen, which also
                        // stops cycles.
                        if (null != nextStep && hashSet.Add(nextStep.hashCode)) { // 移动成功且未访问过
                            if (nextStep.IsEndStep()) {
                                SetResult(nextStep);
                                return;
                            }

                            Queue<Step> queue;
                            if (sortedQueue.TryGetValue(nextStep.fx, out queue)) {
                                queue.Enqueue(nextStep);
                            } else {
                                queue = new Queue<Step>(1000);
                                sortedQueue.Add(nextStep.fx, queue);
                                queue.Enqueue(nextStep);
                            }
                        }
                    }
                }
            }
        }
        isComplete = true;
        isSuccess = false;
    }

    public void SetResult(Step step) {
        resultStack = new Stack<Step>();
        do {
            resultStack.Push(step);
            step = step.parentStep;
        } while (step != firstStep);
        isComplete = true;
        isSuccess = true;
    }
}
