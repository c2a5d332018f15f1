/*
 * Tests the message command framework with a coroutine action that logs its start, then its end or
 * a cancel, after waiting a set number of frames. Commands are built by adding actions and then
 * calling Build, and they run only as PlayerLoopHost frames are pumped. The cases cover three
 * things. The shared invoker's queue makes a new command wait for a busy non-interruptable one but
 * cancel an interruptable one. An ordered CommandQueue runs commands in turn. The manager turns a
 * JSON message into a command through its external parse hook.
 */
using System.Collections;
using System.Collections.Generic;
using MessageCommandFrame;
using UnityEngine;
using Xunit;

namespace Tests.MessageCommand
{
    public class MessageCommandTests
    {
        /// <summary>
        /// Each yield waits one frame, so a command with this action stays busy for the given
        /// number of frames; OnCancel logs instead of the end when it is stopped early.
        /// </summary>
        private class WaitAction : IActionCoroutine
        {
            private readonly List<string> _log;
            private readonly string _name;
            private readonly int _frames;

            public WaitAction(List<string> log, string name, int frames)
            {
                _log = log;
                _name = name;
                _frames = frames;
            }

            public IEnumerator DoCoroutine()
            {
                _log.Add(_name + " start");
                for (int i = 0; i < _frames; i++)
                {
                    yield return null;
                }
                _log.Add(_name + " end");
            }

            public void OnCancel()
            {
                _log.Add(_name + " cancel");
            }

            public void BuildCommand(ref MessageCommandFrame.MessageCommand command)
            {
            }

            public void AbortAction(object param)
            {
            }
        }

        /// <summary>
        /// The Interruptable flag decides whether a command arriving later may cancel this one
        /// while it runs.
        /// </summary>
        private static MessageCommandFrame.MessageCommand Command(List<string> log, string name, int frames, bool interruptable)
        {
            var command = new MessageCommandFrame.MessageCommand();
            command.AddAction(new WaitAction(log, name, frames));
            command.Build();
            command.Interruptable = interruptable;
            return command;
        }

        /// <summary>
        /// Each RunFrame advances every running command coroutine by one step.
        /// </summary>
        private static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoopHost.RunFrame();
            }
        }

        [Fact]
        public void QueueWaitsForBusyCommandsAndCancelsInterruptableOnes()
        {
            var log = new List<string>();
            MessageCommandInvoker invoker = MessageCommandInvoker.Instance;

            // Greet needs 3 frames and cannot be interrupted, so wave queues behind it. Within 8
            // frames greet ends and wave starts, but wave needs 20 and is still running when
            // answer arrives. Wave is interruptable, so it is cancelled, and answer runs within
            // the next 5 frames.
            invoker.CommandEnqueue(Command(log, "greet", 3, false), "");
            invoker.CommandEnqueue(Command(log, "wave", 20, true), "");
            RunFrames(8);
            invoker.CommandEnqueue(Command(log, "answer", 1, true), "");
            RunFrames(5);

            Assert.Equal(new[] { "greet start", "greet end", "wave start", "wave cancel", "answer start", "answer end" }, log);
            // An unknown tag gives null rather than throwing.
            Assert.Null(invoker.GetCurrentCommnad("missing"));
        }

        [Fact]
        public void OrderedQueueRunsACommandEnqueuedAfterTheLastOneFinished()
        {
            var log = new List<string>();
            var queue = new CommandQueue();
            // In OrderedList mode a command enqueued after the queue has emptied still starts.
            // Once both have finished, no command is current.
            queue.SetExecuteType(CommandExecuteType.OrderedList);

            queue.CommandEnqueue(Command(log, "first", 1, false));
            RunFrames(4);
            queue.CommandEnqueue(Command(log, "second", 1, false));
            RunFrames(4);

            Assert.Equal(new[] { "first start", "first end", "second start", "second end" }, log);
            Assert.Null(queue.CurrentCommand);
        }

        [Fact]
        public void MessageIsParsedIntoACommandThatRuns()
        {
            var log = new List<string>();
            MessageCommandManager manager = MessageCommandManager.Instance;
            // The hook gets the command being built and the parsed message. Here it adds one
            // action named from the message's service and answer text, giving "chat: Hi there" for
            // the JSON below.
            manager.ParseMessageCommandExternal = (ref MessageCommandFrame.MessageCommand command, Command message) =>
                command.AddAction(new WaitAction(log, message.CommandMsg.Service + ": " + message.CommandMsg.Answer.Text, 1));
            var completed = new List<string>();
            try
            {
                // The second argument becomes the command's Tag, which the completion callback
                // reports once the command ends.
                manager.BuildAndRunCommand("{\"rc\":0,\"text\":\"hello\",\"service\":\"chat\",\"answer\":{\"text\":\"Hi there\"}}", "question:hello",
                    null, c => completed.Add(c.Tag));
                RunFrames(4);
            }
            finally
            {
                // The hook is global on the singleton, so it is cleared even if the run throws.
                manager.ParseMessageCommandExternal = null;
            }

            Assert.Equal(new[] { "chat: Hi there start", "chat: Hi there end" }, log);
            Assert.Equal(new[] { "question:hello" }, completed);
        }
    }
}
